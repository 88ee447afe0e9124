using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Evlatia.Scheduling;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.Interop.Metro2;
using MoneylenderInterface.NewLoan;
using MoneylenderInterface.ViewModels.Wizards;
using MoneylenderInterface.ViewModels.Wizards.BorrowerWizard;
using MoneylenderInterface.ViewModels.Wizards.LenderWizard;
using Moneylender.Tests.MoneylenderEntities3;
using Xunit;
using UI = MoneylenderInterface.Common;

namespace Moneylender.Tests.MoneylenderInterface
{
    /// <summary>
    /// The new-loan, borrower and lender wizards as WizardManager runs them on a portfolio made by
    /// the test: the test answers the wizard's window in the user's place (Common.Dialog), filling
    /// in its view model, and reads back what was written.
    /// </summary>
    [Collection("Portfolio files")]
    public class WizardTests : IDisposable
    {
        private readonly PortfolioFiles files = new PortfolioFiles();
        private readonly FilePortfolio portfolio;
        private readonly Func<Func<object>, object, object, bool?> shownBefore = UI.Dialog;
        private readonly Borrower borrower = new Borrower { FirstName = "Ann", LastName = "Lee" };
        private readonly Lender lender = new Lender { Company = "First Lending", PayableTo = "First Lending" };
        private static readonly DateTime Opened = DateTime.Today.AddDays(-10);

        public WizardTests()
        {
            portfolio = files.Open("wizards.mlp3");
            UI.currentSettings = portfolio.PortfolioSettings;
            portfolio.Write(borrower);
            portfolio.Write(lender);
        }

        public void Dispose()
        {
            UI.Dialog = shownBefore;
            portfolio.Close();
            files.Dispose();
        }

        /// <summary>
        /// The wizard's window is finished by the user after fill, or cancelled when fill is null.
        /// </summary>
        private void Answer<T>(Action<T> fill)
        {
            UI.Dialog = (create, dataContext, owner) =>
            {
                if (fill == null)
                    return false;
                fill((T)dataContext);
                return true;
            };
        }

        private void Parties(LoanBackplane wizard)
        {
            wizard.AccountNumber = portfolio.nextAccountNumber();
            wizard.SelectedBorrower = borrower;
            wizard.SelectedLender = lender;
        }

        private void Parties(BackplaneAmortized wizard)
        {
            wizard.AccountNumber = portfolio.nextAccountNumber();
            wizard.SelectedBorrower = borrower;
            wizard.SelectedLender = lender;
        }

        /// <summary>
        /// The loan and its borrower and lender settings, checked for what all loan types share.
        /// </summary>
        private LoanData ReadBack(Guid loanID)
        {
            Assert.NotEqual(Guid.Empty, loanID);
            var details = new LoanData(portfolio, loanID);
            Assert.Equal(LoanClosedStatuses.Open, details.Loan.Closed);
            Assert.Equal(borrower.BorrowerID, portfolio.Matches<LoanBorrowerSetting>(s => s.LoanID == loanID).Single(s => s.IsPrimary).BorrowerID);
            var owner = portfolio.Matches<LoanLenderSetting>(s => s.LoanID == loanID).Single();
            Assert.True(owner.IsServicingLender);
            Assert.Equal(lender.LenderID, owner.LenderID);
            Assert.Equal(1.0, owner.OwnershipRatio);
            return details;
        }

        [Fact]
        public void AnAmortizedLoanTakesTheComputedPaymentForItsCountOfPayments()
        {
            UI.currentSettings.AmortizedChargeLateFee = true;
            UI.currentSettings.AmortizedLateFeeAmount = 35;
            string account = null;
            Answer<BackplaneAmortized>(wizard =>
            {
                Parties(wizard);
                account = wizard.AccountNumber;
                wizard.OpenDate = Opened;
                wizard.PrincipalAmount = 10000;
                wizard.InterestRate = 12;
                wizard.ScheduleSelection = InterestScheduleSelection.Payment;
                wizard.InterestStart = Opened;
                wizard.PaymentSchedule = ScheduleTypes.Monthly;
                wizard.PaymentCount = 12;
                wizard.FirstPayment = Opened.AddMonths(1);
                wizard._RefreshPaymentAmounts();
                wizard.DoSomething.Execute("regularPayment");
                Assert.Equal(888.49, wizard.PaymentAmount);
                Assert.True(wizard.CanFinish);
            });

            var details = ReadBack(WizardManager.WizardCreateLoanStandard(portfolio, null));

            Assert.Equal(account, details.Loan.AccountNumber);
            Assert.Equal(LoanType.Amortized, details.Loan.LoanType);
            Assert.Equal(12, details.Rates.Single().Rate);
            Assert.True(details.Rates.Single().FollowPaymentSchedule);
            Assert.Equal(10000, details.Principal.Single().PrincipalAmount);
            Assert.Equal(35, portfolio.Matches<LoanLateFeeSetting>(f => f.LoanID == details.Loan.LoanID).Single().FeeAmount);
            Assert.Equal(888.49, details.RegularPayments.Single().PaymentAmount);
            Assert.Equal(12, details.DueDates.Count);
            Assert.Equal(Opened.AddMonths(1), details.DueDates[0]);
            Assert.Equal(Opened.AddMonths(1), details.Loan.NextPaymentDue);
        }

        [Fact]
        public void ACancelledWizardWritesNoLoan()
        {
            Answer<BackplaneInformal>(null);

            Assert.Equal(Guid.Empty, WizardManager.WizardCreateLoanInformal(portfolio, null));
            Assert.Empty(portfolio.Read<Loan>());
        }

        [Fact]
        public void ASeparateInterestScheduleKeepsTheEndDateChosenInTheWizard()
        {
            var wizard = new BackplaneAmortized(portfolio, true);
            wizard.ScheduleSelection = InterestScheduleSelection.Separate;
            wizard.InterestStart = Opened;
            wizard.InterestEndType = ScheduleEndTypes.EndingDate;
            wizard.InterestEnd = Opened.AddMonths(6);

            Assert.Equal(Opened.AddMonths(6), wizard.ReadOnlyInterestSetting.LastInstance);
        }

        [Fact]
        public void ALineOfCreditIsFirstBilledOneCycleAfterItOpens()
        {
            var settings = UI.currentSettings;
            settings.LineDefaultLimit = 5000;
            settings.LineFirstDraw = 1000;
            settings.LineInterestRate = 18;
            settings.LineFixedPayment = 100;
            settings.LineChargeLateFee = false;
            Answer<BackplaneRevolving>(wizard =>
            {
                Parties(wizard);
                wizard.OpenDate = wizard.DrawDate = Opened;
                Assert.True(wizard.CanFinish);
            });

            var details = ReadBack(WizardManager.WizardCreateLoanRevolving(portfolio, null));

            Assert.Equal(5000, details.Loan.CreditLimit);
            Assert.Equal(LoanType.LineOfCreditADB, details.Loan.LoanType);
            Assert.Equal(1000, details.Principal.Single().PrincipalAmount);
            Assert.Equal(Opened.AddMonths(1), details.DueDates[0]);
            Assert.Equal(100, details.RegularPayments.Single().PaymentAmount);
            Assert.Empty(portfolio.Matches<LoanLateFeeSetting>(f => f.LoanID == details.Loan.LoanID));
        }

        [Fact]
        public void AnInformalLoanHasNoPaymentsAndNoInterestWithoutARate()
        {
            Answer<BackplaneInformal>(wizard =>
            {
                Parties(wizard);
                wizard.LoanAmount = 800;
                wizard.InterestRate = 0;
            });

            var details = ReadBack(WizardManager.WizardCreateLoanInformal(portfolio, null));

            Assert.Equal(LoanType.Informal, details.Loan.LoanType);
            Assert.Equal(DateTime.Today, details.Loan.OriginationDate);
            Assert.Equal(800, details.Principal.Single().PrincipalAmount);
            Assert.Empty(details.Rates);
            Assert.Empty(details.DueDates);
        }

        [Fact]
        public void ACashLoanFromACustomLoanTypeHasItsCountOfPayments()
        {
            var custom = new NewLoanTemplate();
            global::Evlatia.Common.CopyProperties(portfolio.PortfolioSettings, custom);
            custom.Name = "Title loan";
            custom.BaseWizard = LoanWizards.Cash;
            custom.Visible = true;
            custom.CashAmount = 1200;
            custom.CashRate = 0;
            custom.CashSchedule = ScheduleTypes.Biweekly;
            custom.CashPaymentCount = 6;
            custom.CashLoanType = LoanType.Payday;
            portfolio.Write(custom);
            Answer<BackplaneCash>(wizard =>
            {
                Parties(wizard);
                wizard.FirstPayment = DateTime.Today.AddDays(14);
                wizard.PaymentAmount = 200;
            });

            var template = new NewLoanTemplatesViewModel(portfolio).LoanTemplates.Single();
            var details = ReadBack(WizardManager.WizardCreateLoanCash(portfolio, null, template));

            Assert.Equal(LoanType.Payday, details.Loan.LoanType);
            Assert.Equal(1200, details.Principal.Single().PrincipalAmount);
            Assert.Equal(6, details.DueDates.Count);
            Assert.Equal(DateTime.Today.AddDays(14), details.DueDates[0]);
            Assert.Equal(200, details.RegularPayments.Single().PaymentAmount);
        }

        [Fact]
        public void ABorrowerIsWrittenWithItsMetro2DataAndCustomValues()
        {
            UI.currentSettings.EnableMetro2 = true;
            UI.currentSettings.CustomFields[RecordID.Borrower] = new List<Preferences.CustomField> { new Preferences.CustomField { FieldName = "Referred by", DisplayHeight = 1 } };
            var created = new Borrower();
            Answer<BorrowerWizardVM>(wizard =>
            {
                wizard.Record.FirstName = "Bo";
                wizard.Record.LastName = "Park";
                wizard.Record.MailingAddress = "1 Main St";
                wizard.State = "Texas TX";
                while (wizard.CanNext && !(wizard.CurrentContent is BorrowerMetro2Data))
                    wizard.DoNext.Execute(null);
                var metro2 = (BorrowerMetro2DataVM)((BorrowerMetro2Data)wizard.CurrentContent).DataContext;
                metro2.ResidenceCode = metro2.ResidenceCodeChoices.Single(choice => choice.StartsWith("R "));
                wizard.DoSomething.Execute("copy");
                wizard.Customs.Values.Single().Value = "Radio";
                wizard.DoFinish.Execute(null);
            });

            Assert.True(WizardManager.WizardCreateBorrower(portfolio, created, null));

            var read = portfolio.Read<Borrower>(created.BorrowerID);
            Assert.Equal("Park", read.LastName);
            Assert.Equal("TX", read.M2StateCode);
            Assert.Equal("1 Main St", read.PhysicalAddress);
            Assert.Equal("R", read.M2ResidenceCode);
            Assert.Equal("Radio", portfolio.GetCustomValue(RecordID.Borrower, created.BorrowerID, "Referred by"));
        }

        [Fact]
        public void OpeningABorrowerKeepsAStoredCodeTheListsLack()
        {
            var stored = new Borrower { LastName = "Park", M2StateCode = "TX", M2CountryCode = "ZZ", M2ResidenceCode = "O" };
            portfolio.Write(stored);
            Answer<BorrowerWizardVM>(wizard =>
            {
                Assert.Equal("Texas TX", wizard.State);
                wizard.DoFinish.Execute(null);
            });

            Assert.True(WizardManager.EditBorrower(portfolio, stored, null));

            var read = portfolio.Read<Borrower>(stored.BorrowerID);
            Assert.Equal("ZZ", read.M2CountryCode);
            Assert.Equal("TX", read.M2StateCode);
            Assert.Equal("O", read.M2ResidenceCode);
        }

        [Fact]
        public void ALenderCanFinishOnlyWithACompanyAndAPayee()
        {
            var created = new Lender();
            Answer<LenderWizardVM>(wizard =>
            {
                Assert.False(wizard.CanFinish);
                wizard.Company = "Second Lending";
                Assert.False(wizard.CanFinish);
                wizard.PayableTo = "Second Lending LLC";
                Assert.True(wizard.CanFinish);
                wizard.Record.BankRoutingNumber = "011000015";
                wizard.DoFinish.Execute(null);
            });

            Assert.True(WizardManager.WizardCreateLender(portfolio, created, null));

            var read = portfolio.Read<Lender>(created.LenderID);
            Assert.Equal("Second Lending", read.Company);
            Assert.Equal("Second Lending LLC", read.PayableTo);
            Assert.Equal("011000015", read.BankRoutingNumber);
        }

        [Fact]
        public void TheAutoPayPageRefusesABadRoutingNumber()
        {
            Answer<LenderWizardVM>(wizard =>
            {
                wizard.Company = wizard.PayableTo = "Second Lending";
                var page = new global::MoneylenderInterface.Views.Wizards.LenderWizard.LenderWizard6AutoPay { DataContext = wizard };
                bool Check(string routing)
                {
                    foreach (var box in new[] { "repAcctTxtBxOne", "repAcctTxtBxTwo", "repRoutTxtBxOne", "repRoutTxtBxTwo" })
                        page.GetType().GetField(box, BindingFlags.Instance | BindingFlags.NonPublic)
                            .SetValue(page, new System.Windows.Controls.TextBox { Text = box.StartsWith("repAcct") ? "12345" : routing });
                    page.GetType().GetMethod("TextBox_TextChanged", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { null, null });
                    return wizard.CanFinish;
                }
                Assert.False(Check("011000016"));
                Assert.True(Check("011000015"));
            });

            Assert.True(WizardManager.WizardCreateLender(portfolio, new Lender(), null));
        }
    }
}
