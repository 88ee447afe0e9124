using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Evlatia.Scheduling;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.CustomDataTypes;
using MoneylenderInterface.Tools;
using Moneylender.Tests.MoneylenderEntities3;
using Xunit;
using Common = global::MoneylenderInterface.Common;

namespace Moneylender.Tests.MoneylenderInterface
{
    /// <summary>
    /// The Tools menu's windows through their view models, on a portfolio made here. Each loan lends
    /// 1000 on Jan 1 2024 at 12% a year (interest monthly), billed 88.85 on the 1st of each month
    /// from Feb 1 (12 times), with at most three payments (the demo's limit). The user answers Yes.
    /// </summary>
    [Collection("Portfolio files")]
    public sealed class ToolsTests : IDisposable
    {
        static readonly DateTime Jan1 = new DateTime(2024, 1, 1), Feb1 = new DateTime(2024, 2, 1), Mar1 = new DateTime(2024, 3, 1), Apr1 = new DateTime(2024, 4, 1);
        readonly PortfolioFiles files = new PortfolioFiles();
        readonly FilePortfolio portfolio;
        readonly List<string> shown = new List<string>();

        public ToolsTests()
        {
            portfolio = files.Open("Tools.mlp3");
            Common.Prompt = (text, caption, askYesNo) => { shown.Add(text); return true; };
        }

        public void Dispose()
        {
            portfolio.Close();
            files.Dispose();
        }

        Loan NewLoan(string account, LoanClosedStatuses status = LoanClosedStatuses.Open)
        {
            var loan = new Loan { LoanID = Guid.NewGuid(), AccountNumber = account, LoanType = LoanType.Amortized, Closed = status, OriginationDate = Jan1, GracePeriod = 10, DailyInterestModifier = DailyInterestModifier.Days365, PaymentCount = 12 };
            portfolio.Write(loan);
            portfolio.Write(new LoanPrincipalSetting { LoanPrincipalID = Guid.NewGuid(), LoanID = loan.LoanID, PrincipalAmount = 1000, DatePaid = Jan1 });
            portfolio.Write(new LoanInterestSetting { LoanInterestID = Guid.NewGuid(), LoanID = loan.LoanID, Rate = 12, InterestType = LoanInterestTypes.AnnualRate, ScheduleType = ScheduleTypes.Monthly, FirstInstance = Jan1 });
            portfolio.Write(new LoanPaymentSetting { LoanPaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentAmount = 88.85, PaymentMode = PaymentMode.FixedAmount, ScheduleType = ScheduleTypes.Monthly, FirstInstance = Feb1, NoEnd = ScheduleEndTypes.OccurrenceCount, OccurrenceCount = 12 });
            return loan;
        }

        void Pay(Loan loan, DateTime date) => portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = date, Amount = 88.85, PaymentType = PaymentTypes.Regular });

        Payment[] PaymentsOf(Loan loan) => portfolio.Matches<Payment>(p => p.LoanID == loan.LoanID).OrderBy(p => p.PaymentDate).ToArray();

        LoanLateFeeSetting[] LateFeesOf(Loan loan) => portfolio.Matches<LoanLateFeeSetting>(f => f.LoanID == loan.LoanID);

        LoanInterestSetting[] RatesOf(Loan loan) => portfolio.Matches<LoanInterestSetting>(r => r.LoanID == loan.LoanID).OrderBy(r => r.FirstInstance).ToArray();

        [Fact]
        public void BulkLateFeesGoToTheChosenOpenLoansThatHaveNoneAndTheLoansAreRecalculated()
        {
            var late = NewLoan("100");
            var other = NewLoan("101");
            var closed = NewLoan("102", LoanClosedStatuses.Satisfied);
            var notChosen = NewLoan("103");
            var hasFee = NewLoan("104");
            portfolio.Write(new LoanLateFeeSetting { LateFeeID = Guid.NewGuid(), LoanID = hasFee.LoanID, FeeAmount = 5, EffectiveDate = Jan1 });
            portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = late.LoanID, PaymentDate = new DateTime(2024, 2, 20), Amount = 88.85, PaymentType = PaymentTypes.Regular });
            var vm = new BulkAddLateFeesVM(portfolio, new[] { late, other, closed, hasFee }) { AllLoans = false, Amount = 25, FeeTypes = LateFeeTypes.FixedAmount, EffectiveDate = Jan1 };
            bool closedWindow = false;
            vm.DialogResultEvent += (sender, e) => closedWindow = true;

            vm.DoSomething.Execute("apply");

            foreach (var loan in new[] { late, other })
            {
                var fee = Assert.Single(LateFeesOf(loan));
                Assert.Equal(25, fee.FeeAmount);
                Assert.Equal(Jan1, fee.EffectiveDate);
                Assert.Equal(DateTime.MaxValue, fee.FinalDate);
                Assert.NotEqual(Guid.Empty, fee.LateFeeID);
            }
            Assert.Empty(LateFeesOf(closed));
            Assert.Empty(LateFeesOf(notChosen));
            Assert.Equal(5, Assert.Single(LateFeesOf(hasFee)).FeeAmount);
            // The payment made after the grace period pays the new fee first.
            Assert.Equal(25, PaymentsOf(late)[0].Fees, 2);
            Assert.True(closedWindow);
        }

        [Fact]
        public void TheMaturityMovesOutAndDailyInterestIsANewRecordFromTheLastInterestDateBeforeIt()
        {
            var loan = NewLoan("200");
            var oldRate = RatesOf(loan).Single();
            var maturity = new DateTime(2025, 6, 1);
            var vm = new BulkMaturityToolVM { Portfolio = portfolio, SelectedLoans = new List<Guid> { loan.LoanID }, NewMaturityDate = maturity, ChangeRate = false };

            vm.DoSomething.Execute("set");
            while (vm.Worker.IsBusy)
                Thread.Sleep(20);

            var schedule = portfolio.Matches<LoanPaymentSetting>(p => p.LoanID == loan.LoanID).Single();
            Assert.Equal(maturity, ScheduleManager.GetOccurrences(schedule).Last());
            var rates = RatesOf(loan);
            Assert.Equal(2, rates.Length);
            Assert.Equal(oldRate.LoanInterestID, rates[0].LoanInterestID);
            Assert.Equal(ScheduleTypes.Monthly, rates[0].ScheduleType);
            Assert.Equal(ScheduleTypes.Daily, rates[1].ScheduleType);
            Assert.Equal(maturity, rates[1].FirstInstance);
            Assert.Contains("200\tRecurring Payment\tPayment Extended\tSchedule Ends on Maturity\tDaily interest created at " + maturity.ToShortDateString() + "\tRate not changed.", vm.Results);
        }

        [Fact]
        public void ABulkRateChangeStartsTheNewRateOnTheDateAndKeepsTheOldBeforeIt()
        {
            var loan = NewLoan("300");
            var july = new DateTime(2024, 7, 1);
            var vm = new BulkInterestRateChangeVM(portfolio, new[] { loan.LoanID }) { NewInterestRate = 8, InterestChangeDate = july };
            Assert.Contains("300\t12\t8", vm.Output);

            vm.ApplyChanges();

            var rates = RatesOf(loan);
            Assert.Equal(new[] { 12.0, 8.0 }, rates.Select(r => r.Rate));
            Assert.Equal(new[] { Jan1, july }, rates.Select(r => r.FirstInstance));
        }

        [Fact]
        public void ABulkEngineChangeSetsTheEngineAndOverpaymentCarryOfTheChosenLoans()
        {
            var chosen = NewLoan("400");
            var left = NewLoan("401");
            var vm = new BulkLoanEngineVM(new[] { chosen.LoanID }, portfolio) { NewEngine = LoanType.AmortizedDailyInterest, OverpaymentCarry = true };

            vm.ApplyChanges();

            Assert.Equal(LoanType.AmortizedDailyInterest, portfolio.Read<Loan>(chosen.LoanID).LoanType);
            Assert.True(portfolio.Read<Loan>(chosen.LoanID).OverpaymentsCarryForward);
            Assert.Equal(LoanType.Amortized, portfolio.Read<Loan>(left.LoanID).LoanType);
        }

        [Fact]
        public void PaymentsBetweenTwoDatesAreDeletedAndTheOthersKept()
        {
            var first = NewLoan("500");
            var second = NewLoan("501");
            Pay(first, Feb1); Pay(first, Mar1); Pay(first, Apr1);
            Pay(second, new DateTime(2024, 3, 31));
            var vm = new DeletePaymentsBetweenDatesVM(portfolio) { Start = Mar1, End = new DateTime(2024, 3, 31) };

            vm.DoSomething.Execute("delete");

            Assert.Equal(new[] { Feb1, Apr1 }, PaymentsOf(first).Select(p => p.PaymentDate));
            Assert.Empty(PaymentsOf(second));
            Assert.Contains("2 payments were deleted.", shown);
        }

        [Fact]
        public void SelectedLoansAreExportedIntoANewPortfolioWithTheirIDs()
        {
            var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending" };
            var borrower = new Borrower { BorrowerID = Guid.NewGuid(), FirstName = "Ann", LastName = "Smith" };
            portfolio.Write(lender);
            portfolio.Write(borrower);
            var one = PortfolioFiles.AddLoan(portfolio, borrower, lender, "600");
            var two = PortfolioFiles.AddLoan(portfolio, borrower, lender, "601");
            PortfolioFiles.AddLoan(portfolio, borrower, lender, "602");
            var window = new ExportSelectedLoans { SelectedLoans = new[] { one, two }.Select(l => new LoanComboItem { LoanID = l.LoanID }).ToList() };
            var vm = new ExportSelectedLoansVM(portfolio, window) { TargetPortfolio = files.PathOf("Export.mlp3"), KeepIDs = true };
            Assert.Equal("2 loans", vm.LoanCount);

            Assert.True(vm.ExportLoans());

            var exported = files.Open("Export.mlp3");
            try
            {
                Assert.Equal(new[] { "600", "601" }, exported.Read<Loan>().Select(l => l.AccountNumber).OrderBy(a => a));
                Assert.NotNull(exported.Read<Loan>(one.LoanID));
                Assert.Single(exported.Read<Borrower>());
            }
            finally
            {
                exported.Close();
            }
        }

        [Fact]
        public void PaymentsAreGeneratedForTheDueDatesAfterTheLastPaymentUpToADate()
        {
            var loan = NewLoan("700");
            Pay(loan, Feb1);
            portfolio.calculateLoan(loan.LoanID);
            var vm = new AutoGeneratePaymentsVM(portfolio, new LoanData(portfolio, loan.LoanID)) { ThroughDate = new DateTime(2024, 4, 15) };
            Assert.StartsWith("2 payments due through", vm.Output);

            vm.SettleChanges();

            var payments = PaymentsOf(loan);
            Assert.Equal(new[] { Feb1, Mar1, Apr1 }, payments.Select(p => p.PaymentDate));
            Assert.All(payments, p => Assert.Equal(88.85, p.Amount));
            // Recalculated: 921.15 x 1% of interest in March.
            Assert.Equal(9.21, payments[1].Interest, 2);
        }
    }
}
