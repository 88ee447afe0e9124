extern alias E3;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Evlatia;
using Evlatia.Cloud.Transfers;
using IRS_FIRE;
using MoneylenderEntities3;
using MoneylenderEntities3.Interop.Metro2;
using MoneylenderEntities3.Records;
using MoneylenderInterface.BackplaneProcess;

namespace MoneylenderInterface.Interop.IrsFire.Form1098
{
    /// <summary>
    /// Portfolio ▸ Form 1098 (hosted by MultistepWindow): the year's mortgage interest statements,
    /// one a loan; the borrowers chosen; their data checked and mended with the IrsValidate rules;
    /// then the forms printed, or the IRS FIRE file written, or the file paid for and filed through
    /// the maker's cloud.
    /// </summary>
    public class Form1098WizardVM : ViewModelBase, IBackplane
    {
        private enum Steps { Preparation, ChooseBorrowers, DataCheck, FilingOptions, PrintForms, IrsPrinting, IrsSelfFire, PayFile }

        private readonly IPortfolioAccess data;
        private Steps step;
        private int taxYear = DateTime.Today.Year - 1;
        private List<InterestStatement> statements = new List<InterestStatement>();
        private List<IrsValidate> errors = new List<IrsValidate>();
        private string filingMethod = "SelfFile";
        private List<Template> templates = new List<Template>();
        private Template selectedTemplate;
        private string transmitterControlCode = "";
        private string contactName = "", contactPhone = "", contactEmail = "";
        private bool testFile;
        private string message = "";
        private bool canBack, canNext, canFinish;
        private object currentContent;
        private string finishTip = "Finish closes the wizard.";
        private DoSomethingCommand doSomething;

        public Form1098WizardVM(IPortfolioAccess data)
        {
            this.data = data;
            IrsValidate.PortfolioAccess = data;
            IrsValidate.FixedChanged += (sender, e) => { if (step == Steps.DataCheck) CanNext = Errors.All(error => error.IsFixed); };
            Templates = data.Read<Template>().Where(template => template.TemplateType == TemplateType.USAForm1098).ToList();
            SelectedTemplate = Templates.FirstOrDefault();
            GoTo(Steps.Preparation);
        }

        public int TaxYear { get => taxYear; set => SetProperty(() => TaxYear, ref taxYear, value); }

        public List<InterestStatement> Statements { get => statements; set => SetProperty(() => Statements, ref statements, value); }

        /// <summary>
        /// The chosen borrowers' and their lenders' data that the IRS would refuse, each with its rule.
        /// </summary>
        public List<IrsValidate> Errors { get => errors; set => SetProperty(() => Errors, ref errors, value); }

        /// <summary>
        /// "Print" (the borrowers' copies), "IrsPrint" (the IRS copies), "SelfFile" (the FIRE file)
        /// or "PayFile" (paid for and filed through the cloud).
        /// </summary>
        public string FilingMethod { get => filingMethod; set => SetProperty(() => FilingMethod, ref filingMethod, value); }

        public List<Template> Templates { get => templates; set => SetProperty(() => Templates, ref templates, value); }

        public Template SelectedTemplate { get => selectedTemplate; set => SetProperty(() => SelectedTemplate, ref selectedTemplate, value); }

        public string TransmitterControlCode { get => transmitterControlCode; set => SetProperty(() => TransmitterControlCode, ref transmitterControlCode, value); }

        public string ContactName { get => contactName; set => SetProperty(() => ContactName, ref contactName, value); }

        public string ContactPhone { get => contactPhone; set => SetProperty(() => ContactPhone, ref contactPhone, value); }

        public string ContactEmail { get => contactEmail; set => SetProperty(() => ContactEmail, ref contactEmail, value); }

        /// <summary>
        /// The FIRE file is marked as a test file.
        /// </summary>
        public bool TestFile { get => testFile; set => SetProperty(() => TestFile, ref testFile, value); }

        public string Message { get => message; set => SetProperty(() => Message, ref message, value); }

        public bool CanBack { get => canBack; set => SetProperty(() => CanBack, ref canBack, value); }

        public bool CanNext { get => canNext; set => SetProperty(() => CanNext, ref canNext, value); }

        public bool CanFinish { get => canFinish; set => SetProperty(() => CanFinish, ref canFinish, value); }

        public object CurrentContent { get => currentContent; set => SetProperty(() => CurrentContent, ref currentContent, value); }

        public string FinishTip { get => finishTip; set => SetProperty(() => FinishTip, ref finishTip, value); }

        /// <summary>
        /// "Back", "Next", "Print", "SaveFire" (write the FIRE file) and "PayFile".
        /// </summary>
        public DoSomethingCommand DoSomething => doSomething ?? (doSomething = new DoSomethingCommand(parameter =>
        {
            switch ((string)parameter)
            {
                case "Back":
                    GoTo(step > Steps.FilingOptions ? Steps.FilingOptions : step - 1);
                    break;
                case "Next":
                    Next();
                    break;
                case "Print":
                    Print();
                    break;
                case "SaveFire":
                    SaveFire();
                    break;
                case "PayFile":
                    PayAndFile();
                    break;
            }
        }));

        private IEnumerable<InterestStatement> Chosen => Statements.Where(statement => statement.SendForm);

        private void Next()
        {
            switch (step)
            {
                case Steps.Preparation:
                    BuildStatements();
                    GoTo(Steps.ChooseBorrowers);
                    break;
                case Steps.ChooseBorrowers:
                    CheckData();
                    GoTo(Steps.DataCheck);
                    break;
                case Steps.DataCheck:
                    GoTo(Steps.FilingOptions);
                    break;
                case Steps.FilingOptions:
                    GoTo(FilingMethod == "Print" ? Steps.PrintForms : FilingMethod == "IrsPrint" ? Steps.IrsPrinting : FilingMethod == "PayFile" ? Steps.PayFile : Steps.IrsSelfFire);
                    break;
            }
        }

        private void GoTo(Steps next)
        {
            step = next;
            Message = "";
            CanBack = next != Steps.Preparation;
            CanNext = next < Steps.FilingOptions || next == Steps.FilingOptions;
            if (next == Steps.DataCheck)
                CanNext = Errors.All(error => error.IsFixed);
            CanFinish = next > Steps.FilingOptions;
            switch (next)
            {
                case Steps.Preparation: CurrentContent = new Form1098Preparation { DataContext = this }; break;
                case Steps.ChooseBorrowers: CurrentContent = new Form1098ChooseBorrowers { DataContext = this }; break;
                case Steps.DataCheck: CurrentContent = new Form1098DataCheck { DataContext = this }; break;
                case Steps.FilingOptions: CurrentContent = new Form1098FilingOptions { DataContext = this }; break;
                case Steps.PrintForms: CurrentContent = new Form1098PrintForms { DataContext = this }; break;
                case Steps.IrsPrinting: CurrentContent = new Form1098IrsPrinting { DataContext = this }; break;
                case Steps.IrsSelfFire: CurrentContent = new Form1098IrsSelfFire { DataContext = this }; break;
                case Steps.PayFile: CurrentContent = new Form1098PayFile { DataContext = this }; break;
            }
        }

        private static string Digits(string text) => TextFunctions.NormalizeDigits(text ?? "");

        private static string Address(string street, string city, string state, string zip) => ((street ?? "") + ", " + (city ?? "") + ", " + (state ?? "") + " " + (zip ?? "")).Trim(' ', ',');

        /// <summary>
        /// One statement a loan with interest paid (or points, in the year it was made) in the tax
        /// year: the amount to report, the principal owed at the start of the year and the property's
        /// addresses; the form is sent when the interest reaches 600.
        /// </summary>
        public void BuildStatements()
        {
            var list = new List<InterestStatement>();
            DateTime start = new DateTime(TaxYear, 1, 1), end = start.AddYears(1);
            foreach (var loan in data.Read<Loan>().Where(loan => loan.Closed != LoanClosedStatuses.Application && loan.Closed != LoanClosedStatuses.DeniedApplication))
            {
                var bundle = new LoanData(data, loan.LoanID);
                var borrower = bundle.ServicingBorrower;
                if (borrower == null || bundle.ServicingLender == null)
                    continue;
                var payments = bundle.Payments.OrderBy(payment => payment.PaymentDate).ToList();
                double interest = Common.RoundToCents(payments.Where(payment => payment.PaymentDate >= start && payment.PaymentDate < end).Sum(payment => payment.Interest));
                double points = loan.OriginationDate >= start && loan.OriginationDate < end ? loan.PointsPaid : 0;
                if (interest + points <= 0)
                    continue;
                var before = payments.LastOrDefault(payment => payment.PaymentDate < start);
                var statement = new InterestStatement
                {
                    AccountNumber = loan.AccountNumber, FirstName = borrower.FirstName, LastName = borrower.LastName, Company = borrower.Company,
                    InterestAmount = interest, PointsAmount = points, AmountToReport = interest, Bundle = bundle,
                    PrincipalBalance = before != null ? before.LoanBalance : bundle.Principal.Where(principal => principal.DatePaid < end).Sum(principal => principal.PrincipalAmount),
                    MailingDesc = Address(borrower.MailingAddress, borrower.MailingCity, borrower.MailingState, borrower.MailingPostalCode),
                    PhysicalDesc = string.IsNullOrWhiteSpace(borrower.PhysicalAddress) ? "" : Address(borrower.PhysicalAddress, borrower.PhysicalCity, borrower.PhysicalState, borrower.PhysicalPostalCode),
                    CollateralDesc = loan.Collateral ?? "",
                };
                statement.SelectDefaultPropertyAddress();
                statement.SendForm = interest >= 600;
                list.Add(statement);
            }
            list.Sort();
            Statements = list;
        }

        /// <summary>
        /// Lists what the IRS would refuse on the chosen statements' borrowers and lenders (each
        /// record and field once): names, tax IDs, addresses, states and ZIP codes.
        /// </summary>
        public void CheckData()
        {
            var list = new List<IrsValidate>();
            void Check(string account, string description, object record, string field, ErrorRule rule, bool wrong)
            {
                if (!wrong || list.Any(error => error.Record == record && error.Property.Name == field))
                    return;
                var property = record.GetType().GetProperty(field);
                list.Add(new IrsValidate(account, description, record, property, rule) { CurrentValue = (string)property.GetValue(record), Label = field });
            }
            foreach (var statement in Chosen)
            {
                var borrower = statement.Bundle.ServicingBorrower;
                var lender = statement.Bundle.ServicingLender;
                string account = statement.AccountNumber, who = statement.ToString(), payer = lender.ToString();
                bool person = string.IsNullOrWhiteSpace(borrower.Company);
                Check(account, who, borrower, "FirstName", ErrorRule.MissingOrInvalid, person && string.IsNullOrWhiteSpace(borrower.FirstName));
                Check(account, who, borrower, "LastName", ErrorRule.MissingOrInvalid, person && string.IsNullOrWhiteSpace(borrower.LastName));
                Check(account, who, borrower, "SSN", ErrorRule.FixSSN, Digits(borrower.SSN).Length != 9);
                Check(account, who, borrower, "MailingAddress", ErrorRule.MissingOrInvalid, string.IsNullOrWhiteSpace(borrower.MailingAddress));
                Check(account, who, borrower, "MailingCity", ErrorRule.MissingOrInvalid, string.IsNullOrWhiteSpace(borrower.MailingCity));
                Check(account, who, borrower, "MailingState", ErrorRule.ChooseState, Metro2Lists.StateCode(borrower.MailingState) == "");
                Check(account, who, borrower, "MailingPostalCode", ErrorRule.ZipCode, Digits(borrower.MailingPostalCode).Length != 5 && Digits(borrower.MailingPostalCode).Length != 9);
                Check(account, payer, lender, "TaxID", ErrorRule.FixSSN, Digits(lender.TaxID).Length != 9);
                Check(account, payer, lender, "MailingAddress", ErrorRule.MissingOrInvalid, string.IsNullOrWhiteSpace(lender.MailingAddress));
                Check(account, payer, lender, "MailingCity", ErrorRule.MissingOrInvalid, string.IsNullOrWhiteSpace(lender.MailingCity));
                Check(account, payer, lender, "MailingState", ErrorRule.ChooseState, Metro2Lists.StateCode(lender.MailingState) == "");
                Check(account, payer, lender, "MailingPostalCode", ErrorRule.ZipCode, Digits(lender.MailingPostalCode).Length != 5 && Digits(lender.MailingPostalCode).Length != 9);
                if (string.IsNullOrWhiteSpace(statement.PropertyDisplay))
                    list.Add(new IrsValidatePropertyChoice(account, who, statement.Bundle.Loan, borrower, statement, statement.PropertyAddress));
            }
            Errors = list;
        }

        /// <summary>
        /// The FIRE file of the chosen statements: one payer a lender, one payee a statement; the
        /// first statement's lender transmits.
        /// </summary>
        public string FireFile()
        {
            var chosen = Chosen.ToList();
            var transmitter = chosen.First().Bundle.ServicingLender;
            var payers = new List<A_Payer>();
            foreach (var group in chosen.GroupBy(statement => statement.Bundle.ServicingLender.LenderID))
            {
                var lender = group.First().Bundle.ServicingLender;
                var payer = new A_Payer
                {
                    TIN = Digits(lender.TaxID), Namecontrol = NameControl(lender.ToString()), ReturnType = ReturnTypes.Form_1098, AmountInfo = new IRS_FIRE.Form1098(),
                    FirstPayerName = lender.ToString(), PayerShippingAddress = lender.MailingAddress, PayerCity = lender.MailingCity,
                    PayerState = Metro2Lists.StateCode(lender.MailingState), PayerZip = Digits(lender.MailingPostalCode), PayerPhone = Digits(lender.ServicePhone),
                };
                foreach (var statement in group)
                {
                    var borrower = statement.Bundle.ServicingBorrower;
                    bool same = statement.PropertyAddress == PropertySource.MailingAddress;
                    payer.Payees.Add(new B_1099B
                    {
                        NameControl = NameControl(string.IsNullOrWhiteSpace(borrower.LastName) ? borrower.Company : borrower.LastName), TinType = TinType.Personal,
                        TaxpayerID = Digits(borrower.SSN), AccountNumber = statement.AccountNumber,
                        Amounts = new IRS_FIRE.Form1098
                        {
                            Interest = statement.AmountToReport, Points = statement.PointsAmount, MortgagePrincipal = statement.PrincipalBalance,
                            MortgageInsurance = statement.ReportPremiums ? statement.MortgageInsurancePremiums : 0, OriginationDate = statement.Bundle.Loan.OriginationDate,
                            PropertyCount = statement.NumberOfProperties, PropertySameAddress = same, AltPropertyAddress = same ? "" : statement.PropertyDisplay,
                        },
                        FirstPayeeName = statement.ToString(), PayeeAddress = borrower.MailingAddress, PayeeCity = borrower.MailingCity,
                        PayeeState = Metro2Lists.StateCode(borrower.MailingState), PayeeZip = Digits(borrower.MailingPostalCode),
                    });
                }
                payers.Add(payer);
            }
            return FixedLengthCommon.FIRE(new T_TransmitterControl
            {
                PaymentYear = TaxYear, TransmittersTIN = Digits(transmitter.TaxID), TransmitterControlCode = TransmitterControlCode, TestFile = TestFile,
                TransmitterName = transmitter.ToString(), CompanyName = transmitter.ToString(), CompanyAddress = transmitter.MailingAddress,
                CompanyCity = transmitter.MailingCity, CompanyState = Metro2Lists.StateCode(transmitter.MailingState), CompanyZip = Digits(transmitter.MailingPostalCode),
                ContactName = ContactName, ContactPhone = Digits(ContactPhone), ContactEmail = ContactEmail,
            }, payers);
        }

        /// <summary>
        /// The IRS name control: the first four letters or digits of the name, upper case.
        /// </summary>
        private static string NameControl(string name)
        {
            string letters = new string((name ?? "").ToUpperInvariant().Where(char.IsLetterOrDigit).ToArray());
            return letters.Length > 4 ? letters.Substring(0, 4) : letters;
        }

        /// <summary>
        /// Writes the FIRE file to upload to the IRS by hand.
        /// </summary>
        public void WriteFireFile(string fileName)
        {
            File.WriteAllText(fileName, FireFile(), Encoding.ASCII);
            Message = "The FIRE file was saved.  Upload it to the IRS FIRE system.";
        }

        private void SaveFire()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = "FIRE File (*.txt)|*.txt", FileName = "IRS1098 " + TaxYear + ".txt", OverwritePrompt = true };
            if (dialog.ShowDialog() == true)
                WriteFireFile(dialog.FileName);
        }

        /// <summary>
        /// Pays for filing and files the FIRE file through the maker's cloud, once it has proved
        /// itself; the first statement's lender files.
        /// </summary>
        public bool PayAndFile()
        {
            var lender = Chosen.First().Bundle.ServicingLender;
            var irs = new MyIRSAuthorizeTaxes();
            if (!irs.VerifyClientCertificate())
            {
                Message = "The filing service could not be verified.  Try again later.";
                return false;
            }
            bool filed = irs.RequestAuthAndPayment(Digits(lender.TaxID), lender.ToString(), lender.MailingAddress, (lender.MailingCity + " " + lender.MailingState + " " + lender.MailingPostalCode).Trim(),
                Digits(lender.ServicePhone), ContactName, Digits(ContactPhone), ContactEmail, Encoding.ASCII.GetBytes(FireFile()), out string result);
            Message = result;
            return filed;
        }

        /// <summary>
        /// Prints the chosen statements' forms on the chosen Form 1098 template.
        /// </summary>
        private void Print()
        {
            if (SelectedTemplate == null)
            {
                Message = "Choose a Form 1098 template first.";
                return;
            }
            var chosen = Chosen.ToList();
            var printer = new TemplatePrinter(SelectedTemplate, data, DateTime.Today)
            {
                AdditionalPrintData = chosen.ToDictionary(statement => statement.Bundle.Loan.LoanID, statement => new E3::InterestStatement
                {
                    InterestAmount = statement.AmountToReport, Points = statement.PointsAmount,
                    MortgageInsurance = statement.ReportPremiums ? statement.MortgageInsurancePremiums : 0,
                    PropertyTaxes = statement.ReportTaxes ? statement.PropertyTaxes : 0,
                    SameAddress = statement.PropertyAddress == PropertySource.MailingAddress, AltAddress = statement.PropertyDisplay,
                }),
            };
            Message = printer.Print(chosen.Select(statement => statement.Bundle.Loan).ToList()) ? "The forms were sent to the printer." : "The forms were not printed.";
        }
    }
}
