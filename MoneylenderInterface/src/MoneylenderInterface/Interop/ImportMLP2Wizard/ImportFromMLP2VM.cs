using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Evlatia.Scheduling;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Moneylender2;
using MLP2 = Moneylender2.Records;
using LoanClosedStatuses = MoneylenderEntities3.LoanClosedStatuses;
using PaymentTypes = MoneylenderEntities3.PaymentTypes;

namespace MoneylenderInterface.Interop.ImportMLP2Wizard
{
    /// <summary>
    /// The wizard that brings a Moneylender 2 portfolio (.mlp) into the open portfolio: information,
    /// the file, how the loans' fees come in, then the import itself. It writes the lenders,
    /// borrowers, loans (with their settings, fees and payments) and the portfolio's defaults, and
    /// recalculates each loan.
    /// </summary>
    public class ImportFromMLP2VM : LenderWizardBase, IDisposable
    {
        private enum Steps { Information, ChooseFile, FeeOptions, Progress }

        /// <summary>
        /// One fee of a Moneylender 2 loan, and whether it comes in as an escrow disbursement
        /// (1008E) or as a fee charged on the loan (1008GF).
        /// </summary>
        public class ImportFee
        {
            public long LoanID { get; set; }
            public DateTime Date { get; set; }
            public double Amount { get; set; }
            public string Description { get; set; }
            public string PayableTo { get; set; }
            public bool ToEscrow { get; set; }
        }

        private readonly IPortfolioAccess data;
        private readonly Dispatcher dispatcher;
        private Steps step;
        private string fileName;
        private List<ImportFee> fees = new List<ImportFee>();
        private List<ImportFee> escrowFees = new List<ImportFee>();
        private List<ImportFee> otherFees = new List<ImportFee>();
        private double workingAmount;
        private double totalAmount;
        private int progress;
        private string status;
        private RelayCommand browse;
        private phFileProvider mlp2;

        public ImportFromMLP2VM(IPortfolioAccess data, Dispatcher dispatcher, string fileName)
        {
            this.data = data;
            this.dispatcher = dispatcher;
            FileName = fileName;
            GoToStep(Steps.Information);
        }

        /// <summary>
        /// The Moneylender 2 portfolio to import.
        /// </summary>
        public string FileName
        {
            get => fileName;
            set
            {
                SetProperty(() => FileName, ref fileName, value);
                if (step == Steps.ChooseFile)
                    CanNext = File.Exists(fileName);
            }
        }

        public RelayCommand Browse => browse ?? (browse = new RelayCommand(parameter =>
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Moneylender 2 Portfolio (*.mlp)|*.mlp", FileName = FileName ?? "" };
            if (dialog.ShowDialog() == true)
                FileName = dialog.FileName;
        }));

        public List<ImportFee> EscrowFees { get => escrowFees; set => SetProperty(() => EscrowFees, ref escrowFees, value); }

        public List<ImportFee> OtherFees { get => otherFees; set => SetProperty(() => OtherFees, ref otherFees, value); }

        /// <summary>
        /// An amount the user types on the fee page; Return adds it to TotalAmount, a running total
        /// kept while deciding how the fees come in.
        /// </summary>
        public double WorkingAmount { get => workingAmount; set => SetProperty(() => WorkingAmount, ref workingAmount, value); }

        public double TotalAmount { get => totalAmount; set => SetProperty(() => TotalAmount, ref totalAmount, value); }

        public int Progress { get => progress; set => SetProperty(() => Progress, ref progress, value); }

        /// <summary>
        /// What the import is doing, then what it brought in.
        /// </summary>
        public string Status { get => status; set => SetProperty(() => Status, ref status, value); }

        public void MoveFromWorkingToTotal()
        {
            TotalAmount = Common.RoundToCents(TotalAmount + WorkingAmount);
            WorkingAmount = 0;
        }

        /// <summary>
        /// Every fee comes in as an escrow disbursement.
        /// </summary>
        public void Convert1008GFTo1008E() => SplitFees(fee => true);

        /// <summary>
        /// Every fee comes in as a fee charged on its loan.
        /// </summary>
        public void Convert1008ETo1008GF() => SplitFees(fee => false);

        private void SplitFees(Func<ImportFee, bool> toEscrow)
        {
            foreach (var fee in fees)
                fee.ToEscrow = toEscrow(fee);
            EscrowFees = fees.Where(fee => fee.ToEscrow).ToList();
            OtherFees = fees.Where(fee => !fee.ToEscrow).ToList();
        }

        private void GoToStep(Steps next)
        {
            step = next;
            CanBack = next == Steps.ChooseFile || next == Steps.FeeOptions;
            CanNext = next == Steps.Information || next == Steps.FeeOptions || (next == Steps.ChooseFile && File.Exists(FileName));
            CanFinish = false;
            switch (next)
            {
                case Steps.Information:
                    CurrentContent = new ImportInfoPage { DataContext = this };
                    break;
                case Steps.ChooseFile:
                    CurrentContent = new ChooseFileWiz1 { DataContext = this };
                    break;
                case Steps.FeeOptions:
                    CurrentContent = new FeeOptionsWiz3 { DataContext = this };
                    break;
                case Steps.Progress:
                    CanCancel = false;
                    CurrentContent = new ImportProgressWiz5 { DataContext = this };
                    var worker = new BackgroundWorker();
                    worker.DoWork += (sender, e) => Import();
                    worker.RunWorkerCompleted += (sender, e) =>
                    {
                        if (e.Error != null)
                            Status = "The import stopped: " + e.Error.Message;
                        CanFinish = true;
                    };
                    worker.RunWorkerAsync();
                    break;
            }
        }

        public override void doBack()
        {
            if (step == Steps.FeeOptions)
                GoToStep(Steps.ChooseFile);
            else if (step == Steps.ChooseFile)
                GoToStep(Steps.Information);
        }

        public override void doNext()
        {
            switch (step)
            {
                case Steps.Information:
                    GoToStep(Steps.ChooseFile);
                    break;
                case Steps.ChooseFile:
                    if (ReadFees())
                        GoToStep(Steps.FeeOptions);
                    break;
                case Steps.FeeOptions:
                    GoToStep(Steps.Progress);
                    break;
            }
        }

        /// <summary>
        /// The import is done: the Moneylender 2 file is let go.
        /// </summary>
        public override void doFinish() => Dispose();

        /// <summary>
        /// Opens the chosen file (again, when another one was chosen); false, with the reason shown,
        /// when it is no Moneylender 2 portfolio.
        /// </summary>
        private bool OpenFile()
        {
            if (mlp2 != null && mlp2.ConnectionString == FileName && mlp2.ConnectionState == System.Data.ConnectionState.Open)
                return true;
            Dispose();
            mlp2 = new phFileProvider(FileName);
            if (mlp2.Open())
                return true;
            Common.ShowMessage("Unable to read the Moneylender 2 portfolio: " + mlp2.Output);
            mlp2 = null;
            return false;
        }

        /// <summary>
        /// Reads the loans' fees: those paid to a third party start as escrow disbursements, the
        /// others as fees charged on the loan. False when the file can't be read.
        /// </summary>
        public bool ReadFees()
        {
            if (!OpenFile())
                return false;
            var payees = mlp2.SortRecords(MLP2ObjectTypes.ThirdParty).ToDictionary(party => party.ObjectID, party => Text(party, "Company").Length > 0 ? Text(party, "Company") : (Text(party, "FirstName") + " " + Text(party, "LastName")).Trim());
            fees = mlp2.SortRecords(MLP2ObjectTypes.AdditionalFee).Select(fee => new ImportFee
            {
                LoanID = (long)fee["LoanID"],
                Date = (DateTime)fee["DateCharged"],
                Amount = (double)fee["Amount"],
                Description = Text(fee, "SplitDescription").Length > 0 ? Text(fee, "SplitDescription") : "Fee",
                PayableTo = payees.TryGetValue((long)fee["ThirdPartyID"], out string payee) ? payee : "",
                ToEscrow = (long)fee["ThirdPartyID"] != 0,
            }).ToList();
            SplitFees(fee => fee.ToEscrow);
            TotalAmount = Common.RoundToCents(fees.Sum(fee => fee.Amount));
            return true;
        }

        private static string Text(LoanObject record, string field) => ((string)record[field] ?? "").Trim();

        private void Report(int percent, string text)
        {
            Action show = () => { Progress = percent; Status = text; };
            if (dispatcher == null || dispatcher.CheckAccess())
                show();
            else
                dispatcher.Invoke(show, new object[0]);
        }

        /// <summary>
        /// Writes the Moneylender 2 portfolio into the open one and recalculates the loans brought
        /// in. A demo keeps only its first payments on each loan; the others are counted as left out.
        /// </summary>
        public void Import()
        {
            if (!OpenFile())
                return;
            Report(0, "Reading settings...");
            ImportSettings(mlp2.MasterData);

            Report(5, "Importing lenders...");
            var lenders = new Dictionary<long, Guid>();
            foreach (var old in mlp2.SortRecords(MLP2ObjectTypes.Lender))
                lenders[old.ObjectID] = ImportLender(old);

            Report(10, "Importing borrowers...");
            var borrowers = new Dictionary<long, Guid>();
            foreach (var old in mlp2.SortRecords(MLP2ObjectTypes.Borrower))
                borrowers[old.ObjectID] = ImportBorrower(old);

            var loans = mlp2.SortRecords(MLP2ObjectTypes.Loan);
            int payments = 0, leftOut = 0;
            for (int i = 0; i < loans.Length; i++)
            {
                Report(15 + 85 * i / Math.Max(1, loans.Length), "Importing loan " + Text(loans[i], "AccountNumber") + "...");
                Guid loanID = ImportLoan(loans[i], lenders, borrowers);
                foreach (var old in mlp2.SortSubindexRecords(MLP2ObjectTypes.Payment, 1, loans[i].ObjectID))
                {
                    if (ImportPayment(loanID, old))
                        payments++;
                    else
                        leftOut++;
                }
                data.calculateLoan(loanID);
            }
            Report(100, $"Imported {lenders.Count} lenders, {borrowers.Count} borrowers, {loans.Length} loans and {payments} payments."
                + (leftOut > 0 ? $"  {leftOut} payments were left out." : ""));
        }

        private void ImportSettings(MasterDataFile master)
        {
            var settings = data.PortfolioSettings;
            var templates = master.LoanTemplates;
            settings.DefaultInterestRate = settings.AmortizedInterestRate = Convert.ToDouble(templates["InitialRate"]);
            settings.AmortizedPaymentCount = Convert.ToInt32(templates["PaymentCount"]);
            settings.DefaultPaymentSchedule = settings.AmortizedPaymentSchedule = Schedule(Convert.ToByte(templates["PaymentFrequency"]));
            settings.AmortizedCompoundInterest = !Convert.ToBoolean(templates["SimpleInterest"]);
            settings.AmortizedLateFeeAmount = Convert.ToDouble(templates["LateFee"]);
            settings.AmortizedLateFeeType = Convert.ToBoolean(templates["LateFeeIsPercent"]) ? LateFeeTypes.PercentOfRegularPayment : LateFeeTypes.FixedAmount;
            data.PortfolioSettings = settings;
        }

        private static ScheduleTypes Schedule(byte frequency)
        {
            switch ((PaymentSchedules)frequency)
            {
                case PaymentSchedules.Daily: return ScheduleTypes.Daily;
                case PaymentSchedules.Weekly: return ScheduleTypes.Weekly;
                case PaymentSchedules.Biweekly: return ScheduleTypes.Biweekly;
                case PaymentSchedules.Semimonthly: return ScheduleTypes.Semimonthly;
                case PaymentSchedules.Bimonthly: return ScheduleTypes.Bimonthly;
                case PaymentSchedules.Quarterly: return ScheduleTypes.Quarterly;
                case PaymentSchedules.Semiannually: return ScheduleTypes.Semiannually;
                case PaymentSchedules.Anually: return ScheduleTypes.Annually;
                default: return ScheduleTypes.Monthly;
            }
        }

        private Guid ImportLender(LoanObject old)
        {
            var lender = new Lender
            {
                LenderID = Guid.NewGuid(), PayableTo = Text(old, "PayableTo"), Company = Text(old, "Company"), ServicePhone = Text(old, "ServicePhone"),
                OtherPhone = Text(old, "OtherPhone"), Fax = Text(old, "Fax"), EmailAddress = Text(old, "EmailAddress"),
                PhysicalAddress = Text(old, "PhysicalAddress"), PhysicalAddress2 = Text(old, "PhysicalAddress2"), PhysicalCity = Text(old, "PhysicalCity"),
                PhysicalState = Text(old, "PhysicalState"), PhysicalCountry = Text(old, "PhysicalCountry"), PhysicalPostalCode = Text(old, "PhysicalPostalCode"),
                MailingAddress = Text(old, "MailingAddress"), MailingAddress2 = Text(old, "MailingAddress2"), MailingCity = Text(old, "MailingCity"),
                MailingState = Text(old, "MailingState"), MailingCountry = Text(old, "MailingCountry"), MailingPostalCode = Text(old, "MailingPostalCode"),
                M2IDNumber = Text(old, "M2IDNumber"), M2OldIDNumber = Text(old, "M2OldIDNumber"), M2CycleCode = Text(old, "M2CycleCode"),
                InnovisID = Text(old, "InnovisID"), EquifaxID = Text(old, "EquifaxID"), ExperianID = Text(old, "ExperianID"), TransUnionID = Text(old, "TransUnionID"),
                Notes = Text(old, "Notes"),
            };
            data.Write(lender);
            return lender.LenderID;
        }

        private Guid ImportBorrower(LoanObject old)
        {
            var borrower = new Borrower
            {
                BorrowerID = Guid.NewGuid(), FirstName = Text(old, "FirstName"), MiddleName = Text(old, "MiddleName"), LastName = Text(old, "LastName"),
                Company = Text(old, "Company"), SSN = Text(old, "SSN"), IsSSN = (bool)old["IsSSN"], EmailAddress = Text(old, "EmailAddress"),
                DayPhone = Text(old, "DayPhone"), EveningPhone = Text(old, "EveningPhone"), OtherPhone = Text(old, "OtherPhone"), Fax = Text(old, "Fax"),
                PhysicalAddress = Text(old, "PhysicalAddress"), PhysicalAddress2 = Text(old, "PhysicalAddress2"), PhysicalCity = Text(old, "PhysicalCity"),
                PhysicalState = Text(old, "PhysicalState"), PhysicalCountry = Text(old, "PhysicalCountry"), PhysicalPostalCode = Text(old, "PhysicalPostalCode"),
                MailingAddress = Text(old, "MailingAddress"), MailingAddress2 = Text(old, "MailingAddress2"), MailingCity = Text(old, "MailingCity"),
                MailingState = Text(old, "MailingState"), MailingCountry = Text(old, "MailingCountry"), MailingPostalCode = Text(old, "MailingPostalCode"),
                CreditScore = (int)old["CreditScore"], Notes = Text(old, "Notes"), DOB = (DateTime)old["DOB"],
                M2ConsumerTransactionType = Text(old, "M2ConsumerTransactionType"), M2CountryCode = Text(old, "M2CountryCode"), M2StateCode = Text(old, "M2StateCode"),
                M2AddressIndicator = Text(old, "M2AddressIndicator"), M2ResidenceCode = Text(old, "M2ResidenceCode"),
                EmployerName = Text(old, "EmployerName"), EmployerAddress = Text(old, "EmployerAddress"), EmployerAddress2 = Text(old, "EmployerAddress2"),
                EmployerCity = Text(old, "EmployerCity"), EmployerState = Text(old, "EmployerState"), EmployerStateCode = Text(old, "EmployerStateCode"),
                EmployerPostalCode = Text(old, "EmployerPostalCode"), EmployerCountry = Text(old, "EmployerCountry"), EmployerCountryCode = Text(old, "EmployerCountryCode"),
                Occupation = Text(old, "Occupation"),
            };
            data.Write(borrower);
            return borrower.BorrowerID;
        }

        private static LoanType LoanTypeOf(LoanObject old)
        {
            switch ((LoanTypes)(byte)old["LoanType"])
            {
                case LoanTypes.Fixed_Schedule: return LoanType.FixedSchedule;
                case LoanTypes.Variable: return LoanType.Informal;
                case LoanTypes.Interest_Up_Front: return LoanType.Precomputed;
                case LoanTypes.FlexiblePayment: return LoanType.LineOfCreditDaily;
                default: return (bool)old["SimpleInterest"] ? LoanType.AmortizedDailyInterest : LoanType.Amortized;
            }
        }

        private Guid ImportLoan(LoanObject old, Dictionary<long, Guid> lenders, Dictionary<long, Guid> borrowers)
        {
            DateTime opened = (DateTime)old["OpenDate"];
            ScheduleTypes schedule = Schedule((byte)old["PaymentFrequency"]);
            byte grace = (byte)old["GracePeriod"];
            var loan = new Loan
            {
                LoanID = Guid.NewGuid(), AccountNumber = Text(old, "AccountNumber"), LoanType = LoanTypeOf(old),
                Closed = (LoanClosedStatuses)(byte)old["Closed"], ClosedDate = (DateTime)old["CloseDate"], OriginationDate = opened,
                GracePeriod = grace == 255 ? data.PortfolioSettings.GracePeriod : grace, PaymentCount = (int)old["PaymentCount"],
                PointsPaid = (double)old["PointsPaid"], ChargeOffAmount = (double)old["ChargeOffAmount"], Collateral = Text(old, "Collateral"),
                SkipInterestOn31 = (bool)old["SkipInt31"], CompoundingInterest = !(bool)old["SimpleInterest"],
                M2Cycle = Text(old, "Cycle"), M2SecondaryAgencyCode = Text(old, "M2SecondaryAgencyCode"), M2SecondaryAgencyAccount = Text(old, "M2SecondaryAgencyAccount"),
                M2MortgageID = Text(old, "M2MortgageID"), M2PortfolioType = Text(old, "M2PortfolioType"), M2AccountType = Text(old, "M2AccountType"),
                M2OldAccountNumber = Text(old, "M2OldAccountNumber"), M2AccountStatusCode = Text(old, "M2AccountStatusCode"), M2SpecialComment = Text(old, "M2SpecialComment"),
                M2ComplianceCondition = Text(old, "M2ComplianceCondition"),
            };
            data.Write(loan);

            if (lenders.TryGetValue((long)old["LenderID"], out Guid lenderID))
                data.Write(new LoanLenderSetting { LoanLenderID = Guid.NewGuid(), LoanID = loan.LoanID, LenderID = lenderID, IsServicingLender = true, OwnershipRatio = 1 });
            bool primary = true;
            foreach (string field in new[] { "Borrower1", "Borrower2", "Borrower3", "Borrower4" })
            {
                if (borrowers.TryGetValue((long)old[field], out Guid borrowerID))
                {
                    data.Write(new LoanBorrowerSetting { LoanBorrowerID = Guid.NewGuid(), LoanID = loan.LoanID, BorrowerID = borrowerID, IsPrimary = primary });
                    primary = false;
                }
            }

            // The principal was lent long ago: nothing is left to disburse.
            data.Write(new LoanPrincipalSetting { LoanPrincipalID = Guid.NewGuid(), LoanID = loan.LoanID, PrincipalAmount = (double)old["Principal"], DatePaid = opened, Description = "Principal", ShouldDisburse = false });

            var interestType = (InterestTypes)(byte)old["InterestType"] == InterestTypes.Percent_of_Initial_Principal ? LoanInterestTypes.PercentOfInitialPrincipal
                : (InterestTypes)(byte)old["InterestType"] == InterestTypes.Percent_of_Outstanding_Principal ? LoanInterestTypes.PercentOfOutstandingPrincipal : LoanInterestTypes.AnnualRate;
            var rates = mlp2.SortSubindexRecords(MLP2ObjectTypes.Rate, 1, old.ObjectID).OrderBy(rate => (DateTime)rate["EffectiveDate"]).ToList();
            if (rates.Count == 0)
                data.Write(new LoanInterestSetting { LoanInterestID = Guid.NewGuid(), LoanID = loan.LoanID, Rate = (double)old["InitialRate"], InterestType = interestType, ScheduleType = schedule, FirstInstance = opened });
            foreach (var rate in rates)
                data.Write(new LoanInterestSetting { LoanInterestID = Guid.NewGuid(), LoanID = loan.LoanID, Rate = (double)rate["Rate"], InterestType = interestType, ScheduleType = schedule, FirstInstance = (DateTime)rate["EffectiveDate"] });

            if (loan.LoanType != LoanType.Informal)
                data.Write(new LoanPaymentSetting
                {
                    LoanPaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentAmount = (double)old["RegularPayment"], PaymentMode = (PaymentMode)(byte)old["ForceIntOnly"],
                    ScheduleType = schedule, FirstInstance = (DateTime)old["FirstPayment"], NoEnd = ScheduleEndTypes.OccurrenceCount, OccurrenceCount = (int)old["PaymentCount"],
                });

            var lateFees = mlp2.SortSubindexRecords(MLP2ObjectTypes.LateFee, 1, old.ObjectID);
            foreach (var fee in lateFees)
                data.Write(new LoanLateFeeSetting { LateFeeID = Guid.NewGuid(), LoanID = loan.LoanID, FeeAmount = (double)fee["Amount"], FeeType = (byte)fee["IsPercent"] == 1 ? LateFeeTypes.PercentOfRegularPayment : LateFeeTypes.FixedAmount, EffectiveDate = (DateTime)fee["EffectiveDate"] });
            if (lateFees.Length == 0 && (double)old["LateFee"] > 0)
                data.Write(new LoanLateFeeSetting { LateFeeID = Guid.NewGuid(), LoanID = loan.LoanID, FeeAmount = (double)old["LateFee"], FeeType = (bool)old["LateFeeIsPercent"] ? LateFeeTypes.PercentOfRegularPayment : LateFeeTypes.FixedAmount, EffectiveDate = opened });

            foreach (var fee in fees.Where(fee => fee.LoanID == old.ObjectID))
            {
                if (fee.ToEscrow)
                    data.Write(new EscrowDisbursement { EscrowDisbrsementID = Guid.NewGuid(), LoanID = loan.LoanID, Date = fee.Date, Amount = fee.Amount, Description = fee.Description, PayableTo = fee.PayableTo, State = EscrowDisbursementStates.Paid });
                else
                    data.Write(new LoanOtherFeeSettings { FeeSettingID = Guid.NewGuid(), LoanID = loan.LoanID, FeeAmount = fee.Amount, Description = fee.Description, ScheduleType = ScheduleTypes.Once, FirstInstance = fee.Date, NoEnd = ScheduleEndTypes.OccurrenceCount, OccurrenceCount = 1 });
            }
            return loan.LoanID;
        }

        /// <summary>
        /// Writes one payment; false when it is no payment Moneylender 3 keeps (an adjustment or a
        /// deferral marker) or the demo limit refuses it.
        /// </summary>
        private bool ImportPayment(Guid loanID, LoanObject old)
        {
            PaymentTypes type;
            switch ((Moneylender2.PaymentTypes)(byte)old["PrincipalOnly"])
            {
                case Moneylender2.PaymentTypes.Regular_Payment: type = PaymentTypes.Regular; break;
                case Moneylender2.PaymentTypes.Principal_Payment: type = PaymentTypes.PrincipalOnly; break;
                case Moneylender2.PaymentTypes.Interest_Only_Payment:
                case Moneylender2.PaymentTypes.Interest_Strict: type = PaymentTypes.InterestOnly; break;
                default: return false;
            }
            try
            {
                data.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = loanID, PaymentDate = (DateTime)old["DateReceived"], DateApplied = (DateTime)old["DateApplied"], Amount = (double)old["Amount"], PaymentType = type, Description = Text(old, "Description") });
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            mlp2?.Close();
            mlp2 = null;
        }
    }
}
