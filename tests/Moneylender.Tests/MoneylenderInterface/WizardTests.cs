using System;
using System.Collections.Generic;
using System.Linq;
using Evlatia.Scheduling;
using MoneylenderEntities3;
using MoneylenderEntities3.Interop.Metro2;
using MoneylenderEntities3.Records;
using MoneylenderInterface.Controls;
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
    /// The new-loan, borrower and lender wizards through their view models (WPF pages are not
    /// built: the loan wizards run silent) and WizardManager, on a portfolio made by the test.
    /// </summary>
    [Collection("Portfolio files")]
    public class WizardTests : IDisposable
    {
        private readonly PortfolioFiles files = new PortfolioFiles();
        private readonly FilePortfolio portfolio;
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
            portfolio.Close();
            files.Dispose();
        }

        private T Parties<T>(T wizard) where T : LoanBackplane
        {
            wizard.AccountNumber = portfolio.nextAccountNumber();
            wizard.SelectedBorrower = borrower;
            wizard.SelectedLender = lender;
            return wizard;
        }

        private BackplaneAmortized Parties(BackplaneAmortized wizard)
        {
            wizard.AccountNumber = portfolio.nextAccountNumber();
            wizard.SelectedBorrower = borrower;
            wizard.SelectedLender = lender;
            return wizard;
        }

        /// <summary>
        /// The loan and every setting written for it, checked for what all loan types share.
        /// </summary>
        private LoanData ReadBack(Guid loanID, string accountNumber)
        {
            Assert.NotEqual(Guid.Empty, loanID);
            var loan = portfolio.Read<Loan>(loanID);
            Assert.Equal(accountNumber, loan.AccountNumber);
            Assert.Equal(LoanClosedStatuses.Open, loan.Closed);
            var details = new LoanData(portfolio, loanID);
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
            var template = new NewLoanTemplate();
            global::Evlatia.Common.CopyProperties(portfolio.PortfolioSettings, template);
            template.AmortizedChargeLateFee = true;
            template.AmortizedLateFeeAmount = 35;
            var wizard = Parties(new BackplaneAmortized(portfolio, true));
            WizardManager.TransferTemplate(wizard, template);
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

            var details = ReadBack(WizardManager.WriteToLoan(portfolio, wizard), wizard.AccountNumber);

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
        public void ASeparateInterestScheduleKeepsTheEndDateChosenInTheWizard()
        {
            var wizard = Parties(new BackplaneAmortized(portfolio, true));
            wizard.ScheduleSelection = InterestScheduleSelection.Separate;
            wizard.InterestStart = Opened;
            wizard.InterestEndType = ScheduleEndTypes.EndingDate;
            wizard.InterestEnd = Opened.AddMonths(6);

            Assert.Equal(Opened.AddMonths(6), wizard.ReadOnlyInterestSetting.LastInstance);
        }

        [Fact]
        public void ALineOfCreditIsFirstBilledOneCycleAfterItOpens()
        {
            var template = new NewLoanTemplate();
            global::Evlatia.Common.CopyProperties(portfolio.PortfolioSettings, template);
            template.LineDefaultLimit = 5000;
            template.LineFirstDraw = 1000;
            template.LineInterestRate = 18;
            template.LineFixedPayment = 100;
            template.LineChargeLateFee = false;
            var wizard = Parties(new BackplaneRevolving(portfolio, true));
            WizardManager.TransferTemplate(wizard, template);
            wizard.OpenDate = wizard.DrawDate = Opened;
            Assert.True(wizard.CanFinish);

            var details = ReadBack(WizardManager.WriteToLoan(portfolio, wizard), wizard.AccountNumber);

            Assert.Equal(5000, details.Loan.CreditLimit);
            Assert.Equal(LoanType.LineOfCreditADB, details.Loan.LoanType);
            Assert.Equal(1000, details.Principal.Single().PrincipalAmount);
            Assert.Equal(Opened.AddMonths(1), details.DueDates[0]);
            Assert.Equal(100, details.RegularPayments.Single().PaymentAmount);
            Assert.Empty(portfolio.Matches<LoanLateFeeSetting>(f => f.LoanID == details.Loan.LoanID));
        }

        [Fact]
        public void AnInformalLoanHasNoPaymentsAndInterestOnlyWithARate()
        {
            var wizard = Parties(new BackplaneInformal(portfolio, true));
            wizard.LoanAmount = 800;
            Assert.True(wizard.CanFinish);

            var details = ReadBack(WizardManager.WriteToLoan(portfolio, wizard), wizard.AccountNumber);

            Assert.Equal(LoanType.Informal, details.Loan.LoanType);
            Assert.Equal(800, details.Principal.Single().PrincipalAmount);
            Assert.Empty(details.Rates);
            Assert.Empty(details.DueDates);
        }

        [Fact]
        public void ACashLoanFromACustomLoanTypeHasItsCountOfPayments()
        {
            var custom = new NewLoanTemplate { Name = "Title loan", BaseWizard = LoanWizards.Cash, Visible = true };
            global::Evlatia.Common.CopyProperties(portfolio.PortfolioSettings, custom);
            custom.CashAmount = 1200;
            custom.CashRate = 0;
            custom.CashSchedule = ScheduleTypes.Biweekly;
            custom.CashPaymentCount = 6;
            custom.CashLoanType = LoanType.Payday;
            portfolio.Write(custom);

            var template = new NewLoanTemplatesViewModel(portfolio).LoanTemplates.Single();
            var wizard = Parties(new BackplaneCash(portfolio, true));
            WizardManager.ConvertTemplate(wizard, template);
            wizard.FirstPayment = DateTime.Today.AddDays(14);
            wizard.PaymentAmount = 200;

            var details = ReadBack(WizardManager.WriteToLoan(portfolio, wizard), wizard.AccountNumber);

            Assert.Equal(LoanType.Payday, details.Loan.LoanType);
            Assert.Equal(1200, details.Principal.Single().PrincipalAmount);
            Assert.Equal(6, details.DueDates.Count);
            Assert.Equal(DateTime.Today.AddDays(14), details.DueDates[0]);
            Assert.Equal(200, details.RegularPayments.Single().PaymentAmount);
        }

        [Fact]
        public void ABorrowerKeepsItsStoredCodesAndTakesTheChosenOnes()
        {
            UI.currentSettings.CustomFields[RecordID.Borrower] = new List<Preferences.CustomField> { new Preferences.CustomField { FieldName = "Referred by", DisplayHeight = 1 } };
            var stored = new Borrower { FirstName = "Bo", LastName = "Park", M2StateCode = "TX", M2CountryCode = "ZZ", MailingAddress = "1 Main St", MailingCity = "Austin" };
            portfolio.Write(stored);
            var wizard = new BorrowerWizardVM { StateCodes = Metro2Lists.StateCodes, CountryCodes = Metro2Lists.CountryCodes };
            wizard.Record = stored;
            wizard.Customs = new CustomValuesVM(portfolio, RecordID.Borrower, stored.BorrowerID);

            Assert.Equal("Texas TX", wizard.State);
            Assert.Equal("ZZ", stored.M2CountryCode);

            wizard.Country = "United States US";
            wizard.Record.EmployerName = "Acme";
            wizard.DoSomething.Execute("copy");
            wizard.Customs.Values.Single().Value = "Radio";
            wizard.doFinish();
            portfolio.Write(wizard.Record);
            wizard.Customs.Save(stored.BorrowerID);

            var read = portfolio.Read<Borrower>(stored.BorrowerID);
            Assert.Equal("US", read.M2CountryCode);
            Assert.Equal("TX", read.M2StateCode);
            Assert.Equal("1 Main St", read.PhysicalAddress);
            Assert.Equal("Acme", read.EmployerName);
            Assert.Equal(Metro2ConsumerChanges.New, read.M2ConsumerPendingValues);
            Assert.Equal("Radio", portfolio.GetCustomValue(RecordID.Borrower, stored.BorrowerID, "Referred by"));
        }

        [Fact]
        public void ALenderCanFinishOnlyWithACompanyAndAPayee()
        {
            var wizard = new LenderWizardVM { Record = new Lender() };
            Assert.False(wizard.CanFinish);
            wizard.Company = "Second Lending";
            Assert.False(wizard.CanFinish);
            wizard.PayableTo = "Second Lending LLC";
            Assert.True(wizard.CanFinish);
            portfolio.Write(wizard.Record);

            Assert.Equal("Second Lending LLC", portfolio.Read<Lender>(wizard.Record.LenderID).PayableTo);
        }
    }
}
