/*
 * Accrues daily interest on a processed loan, posts it as transactions, and quotes the interest
 * owed at payoff. Initialize reads the rates, day-count options and closing date from the loan
 * copy, builds a queue of scheduled interest dates, and subscribes to the loan's interest and
 * transaction events. Unload removes those subscriptions. Each event or scheduled date calls
 * ConvertToDate, which charges interest on the current balance for the days since lastInterestDate
 * and then moves that date forward. CalculateInterest holds the formula, and both posting and
 * QuotePayoff use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evlatia;

using MoneylenderEntities3.Records;
using MoneylenderEntities3.Calculator;

namespace MoneylenderEntities3
{
    public class DailyInterestLoanModule : ILoanModule
    {
        /// <summary>
        /// These are the interest types the module quotes for; QuotePayoff returns no quote when
        /// the setting in effect has any other type.
        /// </summary>
        public static LoanInterestTypes[] DailyInterestTypes = new LoanInterestTypes[] { LoanInterestTypes.AnnualRate, LoanInterestTypes.AnnualRateActualDays, LoanInterestTypes.AnnualRateDailyModifier, LoanInterestTypes.AnnualDailyContinuous };

        /// <summary>
        /// Position in interestSettings of the setting in effect; it only moves forward, so the
        /// settings are expected in FirstInstance order.
        /// </summary>
        private int interestIndex;
        private List<LoanInterestSetting> interestSettings;
        private bool interestBearing;
        private bool finished;
        private DailyInterestModifier dailyInterestModifier;
        private bool roundDailyInterest;
        private DateTime endDate;
        /// <summary>
        /// Start of the current accrual period; it stays MinValue until Initialize finds a
        /// principal record, and each accrual moves it to the accrual date.
        /// </summary>
        private DateTime lastInterestDate = DateTime.MinValue;
        private bool thirtyDayMonths;
        /// <summary>
        /// Pending scheduled interest dates, earliest first; the head is removed once interest is
        /// brought up to exactly that date.
        /// </summary>
        private List<DateTime> interestDates;
        private IPortfolioAccess portfolioAccess;

        /// <summary>
        /// Returns MaxValue once no scheduled dates remain, so an exhausted schedule reads as never
        /// due.
        /// </summary>
        public DateTime NextDate
        {
            get
            {
                if (interestDates == null || interestDates.Count < 1) return DateTime.MaxValue;

                if (interestDates == null || !interestDates.Any()) return DateTime.MaxValue;

                return interestDates.First();
            }
        }

        public void PreInitialize(ProcessedLoan LoanItem, IPortfolioAccess PortfolioAccessItem, Loan CopyLoan)
        {
            portfolioAccess = PortfolioAccessItem;
        }

        /// <summary>
        /// Takes the loan's interest settings and their posting dates, the loan's day count and
        /// rounding, and its closing date, after which no interest accrues; accrual starts at the
        /// first disbursement. Payments and postings to the balance accrue interest up to their date.
        /// </summary>
        public void Initialize(ProcessedLoan LoanItem, IPortfolioAccess PortfolioAccessItem, Loan CopyLoan)
        {
            interestSettings = LoanItem.Data.Rates;
            interestBearing = CopyLoan.CompoundingInterest;
            dailyInterestModifier = CopyLoan.DailyInterestModifier;
            roundDailyInterest = CopyLoan.MatchMlp2DailyCalculations;
            thirtyDayMonths = CopyLoan.SkipInterestOn31;
            endDate = CopyLoan.Closed != LoanClosedStatuses.Open ? CopyLoan.ClosedDate : DateTime.MaxValue;
            // Merges every setting's schedule into one list of occurrences, running up to 100
            // years past today.
            interestDates = Evlatia.Scheduling.ScheduleManager.GetOccurrences(interestSettings.Select(setting => (Evlatia.Scheduling.ISchedule)setting).ToList(), DateTime.Today.AddYears(100));
            // Accrual starts at the earliest principal DatePaid; with no principal records the
            // start stays MinValue.
            if (LoanItem.Data.Principal.Any()) lastInterestDate = LoanItem.Data.Principal.Min(principal => principal.DatePaid);
            LoanItem.AddInterest += OnAddInterest;
            LoanItem.TransactionAdded += OnTransactionAdded;
        }

        private void OnAdvanceDate(ProcessedLoan loan, DateTime date)
        {
            if (finished) return;

            if (lastInterestDate < date) ConvertToDate(loan, date);
        }

        private void OnTransactionAdded(ProcessedLoan loan, AccountType accountType, double amount, DateTime transactionDate, RecordID sourceRecordType, Guid sourceRecordId)
        {
            if (finished) return;

            // Only payment-setting records, or postings to the interest-bearing or principal
            // accounts dated after the last accrual, trigger accrual. This brings interest current
            // before the balance changes.
            if ((sourceRecordType != RecordID.LoanPaymentSetting && accountType != AccountType.InterestBearing && accountType != AccountType.Principal) || lastInterestDate >= transactionDate) return;

            ConvertToDate(loan, transactionDate);
        }

        /// <summary>
        /// Interest is brought up to the payment date first, so the payment sees everything owed
        /// through that day.
        /// </summary>
        private void OnAddInterest(ProcessedLoan loan, double amount, DateTime paymentDate, PaymentTypes paymentType, Payment payment)
        {
            if (finished) return;
            if (lastInterestDate >= paymentDate) return;

            ConvertToDate(loan, paymentDate);
        }

        private void ConvertToDate(ProcessedLoan loan, DateTime date)
        {
            // Dates after closing accrue nothing and leave lastInterestDate unchanged.
            if (date > endDate) return;

            int TransactionDays = (int)date.Subtract(lastInterestDate).TotalDays;

            // When the span crosses a month boundary, the starting month's excess over 30 days is
            // removed. For example, Jan 20 to Feb 5 is 16 days less 1 for January's 31, giving 15.
            // Feb 20 to Mar 5 in a non-leap year is 13 days plus 2 for February's 28, also giving
            // 15.
            if (thirtyDayMonths)
            {
                if (date.Month != lastInterestDate.Month)
                {
                    int DaysInMonth = DateTime.DaysInMonth(lastInterestDate.Year, lastInterestDate.Month);

                    DaysInMonth -= 30;
                    TransactionDays -= DaysInMonth;
                }
            }

            // The period closes here, before the balance check, so a span with a zero or negative
            // balance is skipped rather than carried into the next accrual.
            lastInterestDate = date;

            // The head is dropped only on an exact date match, which lets PerformTansaction move
            // on to the next scheduled date.
            if (interestDates.Any() && interestDates.First() == lastInterestDate) interestDates.RemoveAt(0);

            while (interestIndex < interestSettings.Count - 1 && interestSettings[interestIndex + 1].FirstInstance < lastInterestDate) interestIndex++;

            if (interestIndex == interestSettings.Count)
            {
                finished = true;
                return;
            }

            // The setting used is the last one whose FirstInstance falls before the accrual date,
            // reached by the loop above advancing interestIndex.
            LoanInterestSetting InterestItem = interestSettings[interestIndex];

            double LoanBalance = loan.Account.Balance;

            if (LoanBalance <= 0) return;

            // The rate is looked up at the accrual date; compounding is continuous only for the
            // AnnualDailyContinuous type.
            double InterestAmount = CalculateInterest(LoanBalance, TransactionDays, dailyInterestModifier, InterestItem.GetInterestRate(date, portfolioAccess), roundDailyInterest, InterestItem.InterestType == LoanInterestTypes.AnnualDailyContinuous, out string InterestTransactionDescription, portfolioAccess.PortfolioSettings);

            if (InterestAmount <= 0) return;

            // Trim drops the separating space when the setting's own description is empty.
            InterestTransactionDescription = (InterestTransactionDescription + " " + InterestItem.Description).Trim();

            loan.AddTransaction(AccountType.Interest, InterestAmount, lastInterestDate, InterestItem.LoanInterestID, RecordID.LoanInterestSetting, InterestTransactionDescription);

            // When the loan compounds, the same amount is also posted to the interest-bearing
            // account, alongside the interest and ledger postings.
            if (interestBearing) loan.AddTransaction(AccountType.InterestBearing, InterestAmount, lastInterestDate, InterestItem.LoanInterestID, RecordID.LoanInterestSetting, InterestTransactionDescription);

            loan.AddTransaction(AccountType.Ledger, InterestAmount, lastInterestDate, InterestItem.LoanInterestID, RecordID.LoanInterestSetting, InterestTransactionDescription);

            return;
        }

        /// <summary>
        /// The rate is a percentage, and CalculatorManager's daily modifier turns it into a per-day
        /// fraction. Take 1000 at 12% for 30 days with a modifier of 1/365: the simple form gives
        /// 9.863 before rounding. The daily-rounded form rounds 0.32877 to 0.33 per day and then
        /// multiplies by 30, giving 9.90.
        /// </summary>
        public static double CalculateInterest(double balance, int days, DailyInterestModifier modifier, double rate, bool roundDaily, bool continuous, out string description, PortfolioConfiguration settings)
        {
            description = "";

            // A non-positive balance returns zero with an empty description.
            if (balance <= 0) return 0f;
            else
            {
                double InterestAmount;

                if (continuous)
                {
                    // Compound growth factor: (1 + rate/100) raised to the modifier times days;
                    // subtracting one leaves only the interest part.
                    double InterestRate = (Math.Pow(1d + rate / 100d, CalculatorManager.GetDailyModifier(modifier, settings.InterestModifier) * days));

                    InterestRate -= 1;

                    InterestAmount = settings.RoundValueByPortfolioSettings(InterestRate * balance);
                }
                else if (roundDaily)
                {
                    InterestAmount = settings.RoundValueByPortfolioSettings(balance * CalculatorManager.GetDailyModifier(modifier, settings.InterestModifier) * rate / 100d);
                    InterestAmount = settings.RoundValueByPortfolioSettings(InterestAmount * days);
                }
                else
                {
                    InterestAmount = settings.RoundValueByPortfolioSettings(balance * CalculatorManager.GetDailyModifier(modifier, settings.InterestModifier) * days * rate / 100d);
                }

                // The description shows the balance, the day count and the rate as percentages,
                // not the computed amount.
                description = "Finance Charge - " + settings.DisplayValueByPortfolioSettings(balance) + " x " + days.ToString() + " days @ " + settings.RateToString(rate) + "%";

                return InterestAmount;
            }
        }

        /// <summary>
        /// Accrual happens only when the date equals the head of the schedule exactly, so the
        /// caller has to step through each scheduled date.
        /// </summary>
        public void PerformTansaction(ProcessedLoan loan, DateTime date)
        {
            if (interestDates == null || !interestDates.Any()) return;

            if (date == interestDates.First()) ConvertToDate(loan, date);
        }

        /// <summary>
        /// Detaches the handlers Initialize attached, so later events on this loan no longer reach
        /// the module.
        /// </summary>
        public void Unload(ProcessedLoan loan, IPortfolioAccess portfolioAccessItem)
        {
            loan.AddInterest -= OnAddInterest;
            loan.TransactionAdded -= OnTransactionAdded;
        }

        /// <summary>
        /// The daily interest is reset to zero and "Not Applicable" first, so every early return
        /// leaves that result.
        /// </summary>
        public void QuotePayoff(ProcessedLoan loan, DateTime payoffDate, DateTime workDate, PayoffAmounts payoffAmounts)
        {
            DateTime QuoteDate = payoffDate;

            payoffAmounts.DailyInterest = 0;
            payoffAmounts.DailyInterestDescription = "Not Applicable";

            if (interestSettings.Count < 1) return;

            if (loan.LedgerTransactions.Count < 1 || loan.FundedTransactions.Count < 1) return;

            // Uses the last setting whose FirstInstance is on or before the quote date.
            LoanInterestSetting InterestItem = interestSettings.LastOrDefault(setting => setting.FirstInstance <= QuoteDate);

            if (InterestItem == null) return;

            if (!DailyInterestTypes.Contains(InterestItem.InterestType)) return;
            
            DateTime? LastDate;

            // Uses the latest interest posting on or before the quote date as the start of the
            // quoted span.
            LoanTransaction TransactionItem = loan.LedgerTransactions.LastOrDefault(transaction => transaction.TransactionDate <= QuoteDate && transaction.SourceRecordType == RecordID.LoanInterestSetting);

            // With no interest posted yet, interest runs from the first funding date.
            if (TransactionItem == null) LastDate = loan.FundedTransactions.First().TransactionDate;
            else LastDate = TransactionItem.TransactionDate;

            // The balance is the AccountBalance of the last funded transaction on or before the
            // quote date, or zero if there is none.
            double LastBalance = loan.FundedTransactions.Any(transaction => transaction.TransactionDate <= QuoteDate) ? loan.FundedTransactions.Last(transaction => transaction.TransactionDate <= QuoteDate).AccountBalance : 0;

            // This flag counts the payoff day itself. With the last posting on Mar 1 and payoff on
            // Mar 10, the span is 9 days, or 10 with the flag.
            if (payoffAmounts.InterestOnDayOfClosing) QuoteDate = QuoteDate.AddDays(1);            
           
            int NumberOfDays = (int)Math.Floor(QuoteDate.Subtract(LastDate.Value).TotalDays);
            
            if (NumberOfDays <= 0) return;

            // PerDiemInterest is one day's interest on the last balance at the quote-date rate,
            // rounded; it is set before the positive-amount check below.
            payoffAmounts.PerDiemInterest = portfolioAccess.PortfolioSettings.RoundValueByPortfolioSettings(CalculatorManager.GetDailyModifier(loan.LoanSettings.DailyInterestModifier, portfolioAccess.PortfolioSettings.InterestModifier) * InterestItem.GetInterestRate(QuoteDate, portfolioAccess) / 100 * LastBalance);
            double InterestAmount = CalculateInterest(LastBalance, NumberOfDays, dailyInterestModifier, InterestItem.GetInterestRate(QuoteDate, portfolioAccess), roundDailyInterest, InterestItem.InterestType == LoanInterestTypes.AnnualDailyContinuous, out string interestDescription, portfolioAccess.PortfolioSettings);

            if (InterestAmount <= 0) return;

            payoffAmounts.DailyInterest = InterestAmount;
            payoffAmounts.DailyInterestDescription = portfolioAccess.PortfolioSettings.ValueToString(InterestAmount) + " (" + portfolioAccess.PortfolioSettings.ValueToString(LastBalance) + " @ " + portfolioAccess.PortfolioSettings.RateToString(InterestItem.GetInterestRate(QuoteDate, portfolioAccess)) + " for " + NumberOfDays.ToString("N0") + " days)";
        }

        /// <summary>
        /// Restarts accrual at the latest interest posting; when no interest has been posted,
        /// lastInterestDate keeps its current value.
        /// </summary>
        public void setStartingDate(ProcessedLoan loan, DateTime startDate, DateTime workDate)
        {
            LoanTransaction LastLoanTransactionItem = loan.LedgerTransactions.LastOrDefault(transaction => transaction.SourceRecordType == RecordID.LoanInterestSetting);

            if (LastLoanTransactionItem != null) lastInterestDate = LastLoanTransactionItem.TransactionDate;
        }
    }
}
