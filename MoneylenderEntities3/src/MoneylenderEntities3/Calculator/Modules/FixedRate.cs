/*
 * Computes and posts interest on a loan balance as the loan's dated events are evaluated, using
 * one of three formulas: simple, rounded per day, or compounded. Scheduled posting dates reached
 * through PerformTansaction, and payments or qualifying transactions handled by the rule methods,
 * all lead into CalculateFinance. It counts the days since the last calculation, picks the active
 * interest setting and posts the charge through the event object. The last calculation date, the
 * setting index and the queue of posting dates are shared across calls. QuotePayoff reads the same
 * settings to estimate interest owed at a payoff date without posting anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.Calculator.Modules
{
    public class FixedRate :ILoanModule
    {
        /// <summary>
        /// Position in Settings of the active interest setting; CalculateFinance only ever moves it
        /// forward.
        /// </summary>
        private int CurrentSettingIndex = 0;
        private List<LoanInterestSetting> Settings;
        private bool RecordInterestAndAccrued;
        private DailyInterestModifier DailyModifierType;
        private bool IsAPR = false;
        /// <summary>
        /// Date interest was last calculated to; the next charge counts its days from here.
        /// </summary>
        private DateTime LastTransactionDate = DateTime.MinValue;

        /// <summary>
        /// Once true, every rule handler returns at once; CalculateFinance sets it only when
        /// Settings is empty.
        /// </summary>
        private bool FinanceChargeApplied = false;
        /// <summary>
        /// Post dates before this are skipped entirely, without moving LastTransactionDate.
        /// </summary>
        private DateTime AccuralStartDate = DateTime.MinValue;
        private bool NoFirstCycleDay = false;
        /// <summary>
        /// Queue of scheduled posting dates, consumed from the front as each is reached.
        /// </summary>
        private List<DateTime> InterestPostingDates = null;
        /// <summary>
        /// Earliest pending posting date, or DateTime.MaxValue when the queue is null or empty.
        /// </summary>
        public DateTime NextDate
        {
            get
            {
                if (InterestPostingDates == null || InterestPostingDates.Count < 1) return DateTime.MaxValue;
                if (InterestPostingDates == null || InterestPostingDates.Any() == false) return DateTime.MaxValue;
                return InterestPostingDates.First();
            }
        }


        public void PreInitialize(EvaluateLoanEventArgs Event, IPortfolioAccess Cursor, Loan LoanData)
        {
        }



        /// <summary>
        /// Charges interest up to a payment date, but only when that date is later than the last
        /// calculation.
        /// </summary>
        private void RulePayment(EvaluateLoanEventArgs Event, DateTime TransDate)
        {
            if (FinanceChargeApplied) return;
            if (LastTransactionDate < TransDate) CalculateFinance(Event, TransDate);
        }

        /// <summary>
        /// Runs only for transactions sourced from a payment setting or posted to the
        /// InterestBearing or Principal accounts, and only when dated after the last calculation.
        /// </summary>
        private void RuleTransaction(EvaluateLoanEventArgs Event, AccountType TransType, double TransAmount, DateTime TransDate,  RecordID SourceType, Guid SourceID)
        {
            if (FinanceChargeApplied) return;
            if (SourceType != RecordID.LoanPaymentSetting && TransType != AccountType.InterestBearing && TransType != AccountType.Principal) return;
            if (LastTransactionDate >= TransDate) return;
            CalculateFinance(Event, TransDate);
        }


        private void RulePaymentPost(EvaluateLoanEventArgs Event, double PaymentAmount, DateTime PaymentDate, PaymentTypes PayType, Payment PaymentData)
        {
            if (FinanceChargeApplied) return;
            if (LastTransactionDate >= PaymentDate) return;
            CalculateFinance(Event, PaymentDate);
        }

        /// <summary>
        /// QuotePayoff produces a quote only when the active setting's type appears in this array.
        /// </summary>
        public static LoanInterestTypes[] UnsupporedTypes = new LoanInterestTypes[] { LoanInterestTypes.AnnualRate, LoanInterestTypes.AnnualRateActualDays, LoanInterestTypes.AnnualRateDailyModifier, LoanInterestTypes.AnnualDailyContinuous };



        /// <summary>
        /// Counts whole days from the last calculation to PostDate and posts the resulting charge.
        /// That becomes the new last date even when the balance is zero and nothing is posted, so
        /// those days are never charged later.
        /// </summary>
        private void CalculateFinance(EvaluateLoanEventArgs Event, DateTime PostDate)
        {
            if (PostDate < AccuralStartDate) return;
            int DateDiff = (int)PostDate.Subtract(LastTransactionDate).TotalDays;


            // Treats each month as 30 days when crossing a month boundary. For example, Jan 15 to
            // Feb 15 is 31 days, minus (31 - 30), giving 30. Feb 15 to Mar 15 in a non-leap year
            // is 28 days, minus (28 - 30), also giving 30.
            if (NoFirstCycleDay && (PostDate.Month != LastTransactionDate.Month))
            {
                int DaysInMonth = DateTime.DaysInMonth(LastTransactionDate.Year, LastTransactionDate.Month);
                DateDiff = DateDiff - (DaysInMonth - 30);
            }
            LastTransactionDate = PostDate;
            // Drops the scheduled date just reached, so NextDate moves on to the following one.
            if (InterestPostingDates.Any() && InterestPostingDates.First() == LastTransactionDate) InterestPostingDates.RemoveAt(0);
            while (CurrentSettingIndex < Settings.Count - 1 && Settings[CurrentSettingIndex + 1].FirstInstance < LastTransactionDate) CurrentSettingIndex++;
            // The loop above keeps the index below the count, so this holds only when Settings is
            // empty; the module then stops charging for good.
            if (CurrentSettingIndex == Settings.Count)
            {
                FinanceChargeApplied = true;
                return;
            }

            LoanInterestSetting CurrentInterestSetting = Settings[CurrentSettingIndex];

            double BalanceAmount = Event.AccountBalance.Balance;
            if (BalanceAmount <= 0) return;

            double Amount = GenerateInterest(BalanceAmount, DateDiff, DailyModifierType, CurrentInterestSetting.GetInterestRate(PostDate, Event.DefaultInterestRate), IsAPR, CurrentInterestSetting.InterestType == LoanInterestTypes.AnnualDailyContinuous, out string TransComment);
            if (Amount <= 0) return;
            TransComment = TransComment + " " + CurrentInterestSetting.Description;
            TransComment = TransComment.Trim();
            Event.PostTransaction(AccountType.Interest, Amount, LastTransactionDate, CurrentInterestSetting.LoanInterestID, RecordID.LoanInterestSetting, TransComment);

            // With this option the same amount is also posted to the interest-bearing account,
            // alongside the Interest and Ledger postings.
            if (RecordInterestAndAccrued) Event.PostTransaction(AccountType.InterestBearing, Amount, LastTransactionDate, CurrentInterestSetting.LoanInterestID, RecordID.LoanInterestSetting, TransComment);

            Event.PostTransaction(AccountType.Ledger, Amount, LastTransactionDate, CurrentInterestSetting.LoanInterestID, RecordID.LoanInterestSetting, TransComment);

        }

        /// <summary>
        /// Generates an interest amount
        /// </summary>
        /// <param name="Balance">The balance amount.</param>
        /// <param name="Days">The number of days</param>
        /// <param name="ModifierType">Type of the modifier to use.</param>
        /// <param name="Percent">The rate.</param>
        /// <param name="IsAPRRate">if set to <c>true</c> this loan is an APR loan by  its settings.</param>
        /// <param name="IsContinousLoan">if set to <c>true</c> the interest is compounded over the days.</param>
        /// <param name="FinanceChargeComment">The finance charge comment.</param>
        /// <returns></returns>
        public static double GenerateInterest(double Balance, int Days, DailyInterestModifier ModifierType, double Percent, bool IsAPRRate, bool IsContinousLoan, out string FinanceChargeComment)
        {
            FinanceChargeComment = "";
            // A non-positive balance yields zero and leaves the comment empty.
            if (Balance <= 0) return 0;
            double Amount;

            // Continuous: the per-period rate is compounded over modifier times Days periods, and
            // only the growth above the balance is returned.
            if (IsContinousLoan)
                Amount = Common.RoundCurrencyActual((Math.Pow(1 + (Percent / 100), Calculator.CalculatorManager.GetModifierNumber(ModifierType) * Days) - 1) * Balance);
            else if (IsAPRRate)
            {
                // APR: the one-day amount is rounded first, then multiplied by Days and rounded
                // again, so per-day rounding carries into the total. The plain branch below rounds
                // only once.
                Amount = Common.RoundCurrencyActual(Balance * Calculator.CalculatorManager.GetModifierNumber(ModifierType) * Percent / 100);
                Amount = Common.RoundCurrencyActual(Amount * Days);
            }
            else
                Amount = Common.RoundCurrencyActual(Balance * Calculator.CalculatorManager.GetModifierNumber(ModifierType) * Days * Percent / 100);
            // Describes the inputs, not the formula, so all three branches produce the same text.
            FinanceChargeComment = "Finance Charge - " + Common.RoundMoney(Balance) + " x " + Days.ToString() + " days @ " + Common.RoundInterest(Percent) + "%";
            return Amount;
        }

        /// <summary>
        /// Calculates only when TransDate exactly matches the first pending posting date.
        /// </summary>
        public void PerformTansaction(EvaluateLoanEventArgs Event, DateTime TransDate)
        {
            if (InterestPostingDates == null || !InterestPostingDates.Any()) return;
            if (TransDate == InterestPostingDates.First()) CalculateFinance(Event, TransDate);
        }


        public void Unload(EvaluateLoanEventArgs Event, IPortfolioAccess Cursor)
        {
            Event.AfterLoanPayment -= RulePaymentPost;
            Event.AfterLoanTransaction -= RuleTransaction;
        }


        /// <summary>
        /// Estimates interest accrued from the last interest posting up to SearchDate and fills the
        /// payoff's daily interest fields. Nothing is posted and no module state changes.
        /// </summary>
        public void QuotePayoff(EvaluateLoanEventArgs Event, DateTime SearchDate, DateTime PrequoteDate, LoanPayoffInformation Payoff)
        {
            Payoff.DailyInterest = 0;
            Payoff.DailyInterestDescription = "Not Applicable";
            // Sets the "Not Applicable" defaults first, so every early return below leaves them in
            // place.
            if (Event.InterestTransactions.Count < 1 || Event.CalculatedTransactions.Count < 1) return;


            // Takes the last setting in list order that starts on or before SearchDate.
            LoanInterestSetting CurrentInterestSetting = Settings.LastOrDefault((i) => i.FirstInstance <= SearchDate);
            if (CurrentInterestSetting == null) return;
            if (!UnsupporedTypes.Contains(CurrentInterestSetting.InterestType)) return;

            DateTime? BalanceDate = null;
            // Day counting starts at the last interest posting on or before SearchDate. Without
            // one, it starts at the first transaction, or at SearchDate itself when there are no
            // transactions, which makes Days zero.
            LoanTransaction BalanceTransaction = Event.InterestTransactions.LastOrDefault((t) => t.TransactionDate <= SearchDate && (t.SourceRecordType == RecordID.LoanInterestSetting));
            if (BalanceTransaction == null)
            {
                BalanceDate = Event.Transactions.Any() ? Event.Transactions.First().TransactionDate : SearchDate;
            }
            else
            {
                BalanceDate = BalanceTransaction.TransactionDate;
            }

            // Uses the running balance of the last transaction on or before SearchDate, or zero
            // when none exists.
            double BalanceAmount = Event.Transactions.Any(t => t.TransactionDate <= SearchDate) ? Event.Transactions.Last(t => t.TransactionDate <= SearchDate).AccountBalance : 0;

            // Counts the closing day too. For example, from a posting on Mar 1 to a search date of
            // Mar 16 is 15 days, or 16 with this flag.
            if (Payoff.InterestOnDayOfClosing) SearchDate = SearchDate.AddDays(1);

            int Days = (int)Math.Floor(SearchDate.Subtract(BalanceDate.Value).TotalDays);

            if (Days <= 0) return;

            // Per-diem uses the loan's own modifier and is set before the amount check below, so
            // it stays even when no interest amount is produced.
            Payoff.PerDiemInterest = Common.RoundCurrencyActual(Calculator.CalculatorManager.GetModifierNumber(Event.LoanInfo.DailyInterestModifier) * CurrentInterestSetting.GetInterestRate(SearchDate, Event.DefaultInterestRate) / 100 * BalanceAmount);
            
            // Total interest over all Days, which is what DailyInterest receives.
            double Amount = FixedRate.GenerateInterest(BalanceAmount, Days, DailyModifierType, CurrentInterestSetting.GetInterestRate(SearchDate, Event.DefaultInterestRate), IsAPR, CurrentInterestSetting.InterestType == LoanInterestTypes.AnnualDailyContinuous, out string TransComment);
            if (Amount <= 0) return;

            Payoff.DailyInterest = Amount;
            Payoff.DailyInterestDescription = Common.FormatMoney(Amount) + " (" + Common.FormatMoney(BalanceAmount) + " @ " + Common.RoundInterest(CurrentInterestSetting.GetInterestRate(SearchDate, Event.DefaultInterestRate)) + " for " + Days.ToString("N0") + " days)";


        }



        /// <summary>
        /// Seeds the last calculation date from the latest calculated interest-setting transaction;
        /// without one, the current date is kept.
        /// </summary>
        public void setStartingDate(EvaluateLoanEventArgs Event, DateTime FirstDate, DateTime SecondDate)
        {
            LoanTransaction LastTransaction = Event.CalculatedTransactions.LastOrDefault(t => t.SourceRecordType == RecordID.LoanInterestSetting);
            if (LastTransaction != null)
            {
                LastTransactionDate = LastTransaction.TransactionDate;
            }

        }
    }
}
