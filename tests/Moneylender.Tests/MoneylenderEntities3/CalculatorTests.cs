using System;
using System.Linq;
using System.Threading;
using Evlatia.Scheduling;
using MoneylenderEntities3;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;
using Xunit;

namespace Moneylender.Tests.MoneylenderEntities3
{
    /// <summary>
    /// Loans calculated through CalculatorManager on a portfolio file. The usual loan lends 1000 on
    /// Jan 1 2024 at 12% a year, billed 88.85 on the 1st of each month from Feb 1 (12 times).
    /// </summary>
    [Collection("Portfolio files")]
    public class CalculatorTests : IDisposable
    {
        static readonly DateTime Jan1 = new DateTime(2024, 1, 1), Feb1 = new DateTime(2024, 2, 1), Mar1 = new DateTime(2024, 3, 1), Apr1 = new DateTime(2024, 4, 1);
        readonly PortfolioFiles files = new PortfolioFiles();
        readonly FilePortfolio portfolio;

        public CalculatorTests() { portfolio = files.Open("calc.mlp3"); }

        public void Dispose() { portfolio.Close(); files.Dispose(); }

        Loan NewLoan(LoanType type, double rate = 12, double payment = 88.85, DateTime? start = null, params double[] draws)
        {
            DateTime from = start ?? Jan1;
            var loan = new Loan { LoanID = Guid.NewGuid(), AccountNumber = "C-1", LoanType = type, OriginationDate = from, GracePeriod = 10, DailyInterestModifier = DailyInterestModifier.Days365, PaymentCount = 12 };
            portfolio.Write(loan);
            double[] amounts = draws.Length > 0 ? draws : new[] { 1000.0 };
            for (int i = 0; i < amounts.Length; i++)
                portfolio.Write(new LoanPrincipalSetting { LoanPrincipalID = Guid.NewGuid(), LoanID = loan.LoanID, PrincipalAmount = amounts[i], DatePaid = from.AddDays(15 * i) });
            portfolio.Write(new LoanInterestSetting { LoanInterestID = Guid.NewGuid(), LoanID = loan.LoanID, Rate = rate, InterestType = LoanInterestTypes.AnnualRate, ScheduleType = ScheduleTypes.Monthly, FirstInstance = from });
            if (payment > 0)
                portfolio.Write(new LoanPaymentSetting { LoanPaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentAmount = payment, PaymentMode = PaymentMode.FixedAmount, ScheduleType = ScheduleTypes.Monthly, FirstInstance = from.AddMonths(1), NoEnd = ScheduleEndTypes.OccurrenceCount, OccurrenceCount = 12 });
            return loan;
        }

        Payment Pay(Loan loan, DateTime date, double amount, PaymentTypes type = PaymentTypes.Regular)
        {
            var payment = new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = date, Amount = amount, PaymentType = type };
            portfolio.Write(payment);
            return payment;
        }

        Payment[] Calculate(Loan loan)
        {
            CalculatorManager.RecalculateLoan(portfolio, loan, DateTime.MinValue);
            return portfolio.Matches<Payment>(p => p.LoanID == loan.LoanID).OrderBy(p => p.PaymentDate).ToArray();
        }

        static void Split(Payment payment, double interest, double principal, double balance)
        {
            Assert.Equal(interest, payment.Interest, 2);
            Assert.Equal(principal, payment.Principal, 2);
            Assert.Equal(balance, payment.LoanBalance, 2);
        }

        [Fact]
        public void AnAmortizedLoanPaysMonthlyInterestThenPrincipalFromEachRegularPayment()
        {
            var loan = NewLoan(LoanType.Amortized);
            Pay(loan, Feb1, 88.85); Pay(loan, Mar1, 88.85); Pay(loan, Apr1, 88.85);
            var paid = Calculate(loan);
            // 1000 x 1% = 10.00; 921.15 x 1% = 9.2115 -> 9.21; 841.51 x 1% = 8.4151 -> 8.41.
            Split(paid[0], 10.00, 78.85, 921.15);
            Split(paid[1], 9.21, 79.64, 841.51);
            Split(paid[2], 8.41, 80.44, 761.07);
            loan = portfolio.Read<Loan>(loan.LoanID);
            Assert.Equal(new DateTime(2024, 5, 1), loan.NextPaymentDue);
            Assert.Equal(Apr1, loan.PaidThrough);
        }

        [Fact]
        public void APaymentAfterTheGracePeriodPaysTheLateFeeFirst()
        {
            var loan = NewLoan(LoanType.Amortized);
            portfolio.Write(new LoanLateFeeSetting { LateFeeID = Guid.NewGuid(), LoanID = loan.LoanID, FeeAmount = 25, FeeType = LateFeeTypes.FixedAmount, EffectiveDate = Jan1 });
            Pay(loan, Feb1, 88.85); Pay(loan, new DateTime(2024, 3, 20), 88.85);
            var paid = Calculate(loan);
            Assert.Equal(0, paid[0].Fees);
            // Due Mar 1 with 10 days of grace: 25 on Mar 11, paid before 9.21 interest.
            Assert.Equal(25, paid[1].Fees);
            Split(paid[1], 9.21, 54.64, 866.51);
            var fees = portfolio.GetTransactions(portfolio.Matches<LoanAccount>(a => a.LoanID == loan.LoanID).Single(a => a.AccountType == AccountType.Fees).AccountID);
            Assert.Equal(new DateTime(2024, 3, 11), fees.First(t => t.Amount == 25).TransactionDate);
        }

        [Fact]
        public void DailyInterestAccruesUpToEachPaymentAndInterestDate()
        {
            var loan = NewLoan(LoanType.AmortizedDailyInterest);
            Pay(loan, Feb1, 88.85); Pay(loan, new DateTime(2024, 2, 16), 100, PaymentTypes.PrincipalOnly); Pay(loan, Mar1, 88.85);
            var paid = Calculate(loan);
            // 31 days on 1000 at 12%/365 = 10.19; then 15 days on 921.34 = 4.54 and 14 days on 821.34 = 3.78.
            Split(paid[0], 10.19, 78.66, 921.34);
            Split(paid[1], 0, 100, 821.34);
            Split(paid[2], 8.32, 80.53, 740.81);
        }

        [Fact]
        public void ARuleOf78LoanIsPaidOffLessItsUnearnedInterest()
        {
            var loan = NewLoan(LoanType.Precomputed, payment: 93.33);
            loan.RuleOf78s = true;
            portfolio.Write(loan);
            Pay(loan, Feb1, 93.33); Pay(loan, Mar1, 93.33); Pay(loan, Apr1, 93.33);
            var paid = Calculate(loan);
            // 12 x 93.33 - 1000 = 119.96 precomputed interest, paid first.
            Split(paid[0], 93.33, 0, 1000);
            Split(paid[1], 26.63, 66.70, 933.30);
            var quote = CalculatorManager.GetCalculator(portfolio, loan).GetPayoffQuote(new DateTime(2024, 4, 15), false, false);
            // 3 of 12 due: 45/78 of 119.96 = 69.2077 unearned, truncated to 69.20.
            Assert.Equal(839.97, quote.OverallBalance);
            Assert.Equal(-69.20, quote.DailyInterest);
            Assert.Equal(770.77, quote.TotalPayoff);
        }

        [Fact]
        public void ALineOfCreditChargesDailyInterestOnEachDraw()
        {
            var loan = NewLoan(LoanType.LineOfCreditDaily, rate: 18, payment: 0, draws: new[] { 500.0, 300.0 });
            Pay(loan, new DateTime(2024, 2, 10), 100);
            var paid = Calculate(loan);
            // 15 days on 500 = 3.70, 16 days on 800 = 6.31, 9 days on 800 = 3.55, all at 18%/365.
            Split(paid[0], 13.56, 86.44, 713.56);
            Assert.Equal(DateTime.MaxValue, portfolio.Read<Loan>(loan.LoanID).NextPaymentDue);
        }

        [Theory]
        [InlineData(LoanType.Amortized)]
        [InlineData(LoanType.AmortizedDailyInterest)]
        public void EscrowIsCollectedWithEachPaymentAndPaidOutByDisbursements(LoanType type)
        {
            var loan = NewLoan(type);
            portfolio.Write(new LoanEscrowSetting { LoanEscrowID = Guid.NewGuid(), LoanID = loan.LoanID, Amount = 50, StartDate = Jan1, EndDate = new DateTime(2030, 1, 1) });
            portfolio.Write(new EscrowDisbursement { EscrowDisbrsementID = Guid.NewGuid(), LoanID = loan.LoanID, Amount = 120, Date = new DateTime(2024, 3, 15), State = EscrowDisbursementStates.Paid });
            Pay(loan, Feb1, 138.85); Pay(loan, Mar1, 138.85); Pay(loan, Apr1, 138.85);
            var paid = Calculate(loan);
            Assert.Equal(new[] { 50.0, 50, 50 }, paid.Select(p => p.Escrow));
            Assert.Equal(new[] { 50.0, 100, 30 }, paid.Select(p => p.EscrowBalance));
            var quote = CalculatorManager.GetCalculator(portfolio, loan).GetPayoffQuote(new DateTime(2024, 3, 20), false, false);
            Assert.Equal(20, quote.NegativeEscrowBalance);
        }
    

        [Fact]
        public void TheScheduleProjectsEachDueDateAndItsLastPaymentTakesWhatIsLeft()
        {
            var loan = NewLoan(LoanType.Amortized);
            var full = CalculatorManager.BuildAmortizationSchedule(portfolio, loan).Payments;
            Assert.Equal(12, full.Count);
            Split(full[1], 9.21, 79.64, 841.51);
            // The 12th due date finds 87.91 of principal with 0.87 interest on it.
            Assert.Equal(88.78, full[11].Amount, 2);
            Split(full[11], 0.87, 87.91, 0);
            var forced = CalculatorManager.BuildAmortizationSchedule(portfolio, loan, 100).Payments;
            // 100 a month: the 11th payment clears the last 58.36 with 0.58 interest.
            Assert.Equal(11, forced.Count);
            Assert.Equal(58.94, forced[10].Amount, 2);
            Split(forced[10], 0.58, 58.36, 0);
        }

        [Fact]
        public void TheRemainingScheduleKeepsThePaymentsMadeAndProjectsTheDueDatesAhead()
        {
            DateTime start = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-2);
            var loan = NewLoan(LoanType.Amortized, start: start);
            var made = new[] { Pay(loan, start.AddMonths(1), 88.85), Pay(loan, start.AddMonths(2), 100) };
            var remaining = CalculatorManager.BuildRemainingSchedule(portfolio, loan).Payments;
            Assert.Equal(made.Select(p => p.PaymentID), remaining.Take(2).Select(p => p.PaymentID));
            Assert.Equal(start.AddMonths(3), remaining[2].PaymentDate);
            // 100 paid on 921.15 (9.21 interest) leaves 830.36; then 8.30 interest on it.
            Split(remaining[1], 9.21, 90.79, 830.36);
            Split(remaining[2], 8.30, 80.55, 749.81);
            Assert.Equal(0, remaining.Last().LoanBalance, 2);
        }

        [Fact]
        public void TheLevelPaymentPaysTheLoanInItsNumberOfPayments()
        {
            var loan = NewLoan(LoanType.Amortized, payment: 80);
            // 88.85 a month leaves 88.78 for the 12th payment, 88.84 leaves 88.90; the search ends
            // when the amount between them rounds back to 88.84.
            Assert.Equal(88.84, CalculatorManager.FindLevelPaymentAmount(new LoanData(portfolio, loan)), 2);

            // A payment setting that runs past the loan's 12 payments ends with a smaller one; the
            // search then still raises the amount.
            var longer = NewLoan(LoanType.Amortized, payment: 0);
            portfolio.Write(new LoanPaymentSetting { LoanPaymentID = Guid.NewGuid(), LoanID = longer.LoanID, PaymentAmount = 80, PaymentMode = PaymentMode.FixedAmount, ScheduleType = ScheduleTypes.Monthly, FirstInstance = Feb1, NoEnd = ScheduleEndTypes.OccurrenceCount, OccurrenceCount = 24 });
            Assert.Equal(88.84, CalculatorManager.FindLevelPaymentAmount(new LoanData(portfolio, longer)), 2);
        }

        [Fact]
        public void ThePaymentFormulasTakeTheDayCountFromThePortfolioWhenTheLoanHasNone()
        {
            Assert.Equal(88.85, CalculatorManager.CalculatePaymentAmount(1000, 12, ScheduleTypes.Monthly, 12, DailyInterestModifier.Days365, 2, DailyInterestModifier.Days365));
            // A loan and a portfolio both on Default count 365 days: 10000 x 12% / 365 = 3.29.
            Assert.Equal(3.29, CalculatorManager.CalculatePeriodInterest(10000, 12, ScheduleTypes.Daily, DailyInterestModifier.Default, 2, DailyInterestModifier.Default));
            Assert.Equal(3.33, CalculatorManager.CalculatePeriodInterest(10000, 12, ScheduleTypes.Daily, DailyInterestModifier.Default, 2, DailyInterestModifier.Days360));
        }

        [Fact]
        public void APayoffQuoteAddsInterestAccruedSinceTheLastDueDate()
        {
            var loan = NewLoan(LoanType.Amortized);
            Pay(loan, Feb1, 88.85); Pay(loan, Mar1, 88.85);
            var quote = CalculatorManager.GetLoanCalculator(portfolio, loan).CalculatePayoffQuote(new DateTime(2024, 3, 16), false, false);
            // 15 days on 841.51 at 12%/365 = 4.1499 -> 4.14.
            Assert.Equal(841.51, quote.OverallBalance, 2);
            Assert.Equal(4.14, quote.DailyInterest, 2);
            Assert.Equal(845.65, quote.TotalPayoff, 2);
            quote = CalculatorManager.GetCalculator(portfolio, loan).GetPayoffQuote(new DateTime(2024, 3, 16), true, false);
            Assert.Equal(4.42, quote.DailyInterest, 2);
        }

        [Fact]
        public void ADailyInterestQuoteBeforeAnyInterestRunsFromTheDisbursement()
        {
            var loan = NewLoan(LoanType.AmortizedDailyInterest);
            var quote = CalculatorManager.GetCalculator(portfolio, loan).GetPayoffQuote(new DateTime(2024, 1, 21), false, false);
            // 20 days on 1000 at 12%/365 = 6.5753 -> 6.58.
            Assert.Equal(6.58, quote.DailyInterest, 2);
            Assert.Equal(1006.58, quote.TotalPayoff, 2);
        }
    

        [Fact]
        public void TheNightlyRefreshRecalculatesTheLoansNotCalculatedToTheHorizon()
        {
            var loan = NewLoan(LoanType.Amortized);
            Pay(loan, Feb1, 88.85);
            portfolio.PortfolioSettings.LastCalculation = DateTime.Today.AddDays(-1);
            var scheduler = new LoanRefreshScheduler(portfolio);
            scheduler.Start();
            for (int i = 0; i < 600 && portfolio.PortfolioSettings.LastCalculation < DateTime.Today; i++)
                Thread.Sleep(100);
            scheduler.Stop();
            Assert.Equal(DateTime.Today, portfolio.PortfolioSettings.LastCalculation);
            Assert.Equal(DateTime.Today.AddDays(portfolio.PortfolioSettings.DaysUntilCalculationHorizon), portfolio.Read<Loan>(loan.LoanID).CalculatedThrough);
            Split(portfolio.Read<Payment>(portfolio.Matches<Payment>(p => p.LoanID == loan.LoanID).Single().PaymentID), 10, 78.85, 921.15);
        }
    

        [Fact]
        public void APaymentMadeBeforeItsDueDateIsAppliedOnTheDueDate()
        {
            var loan = NewLoan(LoanType.Amortized);
            Pay(loan, new DateTime(2024, 1, 27), 88.85);
            var paid = Calculate(loan);
            Assert.Equal(Feb1, paid[0].DateApplied);
            Split(paid[0], 10.00, 78.85, 921.15);
        }

        [Fact]
        public void RecalculatingFromADateKeepsTheLedgerBeforeIt()
        {
            var loan = NewLoan(LoanType.Amortized);
            Pay(loan, Feb1, 88.85); Pay(loan, Mar1, 88.85);
            Calculate(loan);
            Pay(loan, Apr1, 88.85);
            CalculatorManager.RecalculateLoan(portfolio, loan, Apr1);
            var paid = portfolio.Matches<Payment>(p => p.LoanID == loan.LoanID).OrderBy(p => p.PaymentDate).ToArray();
            Split(paid[1], 9.21, 79.64, 841.51);
            Split(paid[2], 8.41, 80.44, 761.07);
            var interest = portfolio.GetTransactions(portfolio.Matches<LoanAccount>(a => a.LoanID == loan.LoanID).Single(a => a.AccountType == AccountType.Interest).AccountID);
            Assert.Equal(new[] { 10.00, 9.21, 8.41 }, interest.Where(t => t.Amount > 0 && t.TransactionDate <= Apr1).Select(t => t.Amount));
        }

        [Fact]
        public void AForbearanceWaivesTheDueDatesInItAndBillsThemWhenItEnds()
        {
            var loan = NewLoan(LoanType.Amortized);
            portfolio.Write(new LoanSpecialSetting { SpecialID = Guid.NewGuid(), LoanID = loan.LoanID, Forbearance = true, ForbearanceBeginningDate = Mar1, ReturnToNormalDate = new DateTime(2024, 5, 1), InterestHandling = SpecialInterestHandling.Capitalize });
            Pay(loan, Feb1, 88.85);
            Calculate(loan);
            var accounts = portfolio.Matches<LoanAccount>(a => a.LoanID == loan.LoanID);
            var due = portfolio.GetTransactions(accounts.Single(a => a.AccountType == AccountType.AmountDue).AccountID);
            Assert.Equal(new[] { -88.85, -88.85 }, due.Where(t => t.Description == "Waived in forbearance").Select(t => t.Amount));
            var apr30 = new DateTime(2024, 4, 30);
            // The Mar 1 and Apr 1 dues come back on Apr 30, and their 9.21 + 9.21 interest joins the principal.
            Assert.Equal(177.70, due.Single(t => t.Description == "Forbearance Concluded" && t.TransactionDate == apr30).Amount, 2);
            var principal = portfolio.GetTransactions(accounts.Single(a => a.AccountType == AccountType.Principal).AccountID);
            Assert.Equal(18.42, principal.Single(t => t.Description == "Interest Capitalized").Amount, 2);
        }
    

        [Theory]
        [InlineData(LoanType.AmortizedSuspense)]
        [InlineData(LoanType.Payday)]
        [InlineData(LoanType.ExplicitAmortization)]
        [InlineData(LoanType.FixedSchedule)]
        [InlineData(LoanType.Informal)]
        public void EveryLoanTypeWithMonthlyInterestHasAnEngine(LoanType type)
        {
            var loan = NewLoan(type);
            Pay(loan, Feb1, 88.85);
            Split(Calculate(loan)[0], 10.00, 78.85, 921.15);
        }
    

        [Fact]
        public void AnOverpaymentPaysPrincipalAndLeavesTheNextDueDateBilled()
        {
            var loan = NewLoan(LoanType.Amortized);
            Pay(loan, Feb1, 200); Pay(loan, Mar1, 88.85);
            var paid = Calculate(loan);
            Split(paid[0], 10.00, 190.00, 810.00);
            Split(paid[1], 8.10, 80.75, 729.25);
            var due = portfolio.GetTransactions(portfolio.Matches<LoanAccount>(a => a.LoanID == loan.LoanID).Single(a => a.AccountType == AccountType.AmountDue).AccountID);
            Assert.Equal(111.15, due.Single(t => t.Description == "Amount Due Adjustment for Overpayment").Amount, 2);
            Assert.Equal(0, paid[1].AmountStillDue, 2);
        }

        /// <summary>
        /// A recalculation from a date after the loan's one capitalize date capitalizes nothing.
        /// </summary>
        [Fact]
        public void RecalculatingAfterTheLastCapitalizeDateCapitalizesNothing()
        {
            var loan = NewLoan(LoanType.Amortized);
            loan.CapitalizeInterestSchedule = ScheduleTypes.Once;
            portfolio.Write(loan);
            Pay(loan, Feb1, 88.85);
            Calculate(loan);
            CalculatorManager.RecalculateLoan(portfolio, loan, Apr1);
            var principal = portfolio.GetTransactions(portfolio.Matches<LoanAccount>(a => a.LoanID == loan.LoanID).Single(a => a.AccountType == AccountType.Principal).AccountID);
            Assert.DoesNotContain(principal, t => t.Description == "Capitalizing Interest");
        }
    }
}
