/*
 * Posts average daily balance finance charges on the dates produced by the loan's interest setting
 * schedules, and quotes the interest owed from the last charge up to a payoff date. Initialize
 * merges all setting schedules into one date list and sets where the first period starts.
 * PerformTansaction is then called with advancing dates; for each schedule date reached, it
 * averages the loan transaction balances over the period and books the charge. mnextDate and
 * LastInterestDate bound the period that GetADB averages, and QuotePayoff reuses the same two
 * fields for the span up to the quote date.
 */
using Evlatia.Scheduling;
using MoneylenderEntities3.Records;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MoneylenderEntities3.Calculator
{
    /// <summary>
    ///     Accrues average daily balance interest on each scheduled date and quotes it for a payoff.
    /// </summary>
    class DailyAdbAccrualModule : ILoanModule
    {
        /// <summary>
        /// The schedule date the next charge is due on, or DateTime.MaxValue once every schedule
        /// date has been used, which stops further charges.
        /// </summary>
        private DateTime mnextDate;

        public DateTime NextDate => mnextDate;

        /// <summary>
        /// Read forward by settingNdx, so the code takes the list to be in order of FirstInstance.
        /// </summary>
        private List<LoanInterestSetting> loanInterestSettings;

        private int settingNdx;

        private DailyInterestModifier ddInterestModifier;

        /// <summary>
        /// Start of the period being averaged; after each charge it is set to the end of the period
        /// just charged.
        /// </summary>
        private DateTime LastInterestDate;

        /// <summary>
        /// Every occurrence of all interest setting schedules up to a hundred years from today,
        /// walked in order by currentScheduleNdx.
        /// </summary>
        private List<DateTime> lastScheduleDates;

        private int currentScheduleNdx;

        private bool InterestSheduleIsAsset;

        private DateTime RollOverDate;

        /// <summary>
        /// Highest setting index already reported for a non-annual rate type; -1 means none, so
        /// each setting is reported at most once.
        /// </summary>
        private int minimumValidAdbSetting = -1;
        public void PreInitialize(LoanTransactionEngine dailyInterestPerformer, IPortfolioAccess portfolioAccess, Loan recordInterest)
        {
            // no-op
        }

        /// <summary>
        /// Takes the loan's interest settings, whose schedules give the dates interest is booked on,
        /// and its day count; the first period runs from the first disbursement. Interest compounds
        /// into the interest-bearing balance when the loan says so.
        /// </summary>
        public void Initialize(LoanTransactionEngine dailyInterestPerformer, IPortfolioAccess portfolioAccess, Loan recordInterest)
        {
            loanInterestSettings = dailyInterestPerformer.Data.Rates;
            ddInterestModifier = recordInterest.DailyInterestModifier;
            InterestSheduleIsAsset = recordInterest.CompoundingInterest;
            lastScheduleDates = ScheduleManager.GetOccurrences(loanInterestSettings.Select(setting => (ISchedule)setting).ToList(), DateTime.Today.AddYears(100));
            settingNdx = 0;
            currentScheduleNdx = 0;
            mnextDate = lastScheduleDates.Count > 0 ? lastScheduleDates[0] : DateTime.MaxValue;
            // Without any principal the period starts on the first schedule date itself, giving a
            // zero-day first period that GetADB averages to 0.
            LastInterestDate = dailyInterestPerformer.Data.Principal.Any() ? dailyInterestPerformer.Data.Principal.Min(principal => principal.DatePaid) : mnextDate;
        }

        public void PerformTansaction(LoanTransactionEngine dailyInterestPerformer, DateTime dailyDate)
        {
            if (dailyDate < mnextDate) return;
            // Moves to the last setting whose FirstInstance is strictly before dailyDate, so a
            // setting starting on dailyDate itself is not used until a later call.
            while ((settingNdx < loanInterestSettings.Count - 1) && (loanInterestSettings[settingNdx + 1].FirstInstance < dailyDate))
                settingNdx++;

            // If several schedule dates passed since the last call, one charge is posted for each,
            // all dated dailyDate. The charge must be computed before LastInterestDate and
            // mnextDate move, because GetADB reads them as the period bounds.
            while (dailyDate >= mnextDate)
            {
                MonthlyInterestEvent(dailyInterestPerformer, dailyDate);
                LastInterestDate = NextDate;
                currentScheduleNdx++;
                if (currentScheduleNdx < lastScheduleDates.Count)
                    mnextDate = lastScheduleDates[currentScheduleNdx];
                else
                    mnextDate = DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Skips schedule dates strictly before d without posting any charge, still moving the
        /// period start, so the first charge after it averages only from the last skipped date.
        /// </summary>
        private void ScheduleForward(DateTime d)
        {
            while ((NextDate < d) && (NextDate != DateTime.MaxValue))
            {
                LastInterestDate = NextDate;
                currentScheduleNdx++;
                if (currentScheduleNdx < lastScheduleDates.Count)
                    mnextDate = lastScheduleDates[currentScheduleNdx];
                else
                    mnextDate = DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Interest is an annual rate applied to the average daily balance since the last interest date.
        /// </summary>
        private void MonthlyInterestEvent(LoanTransactionEngine dailyInterestPerformer, DateTime dailyDate)
        {
            if (dailyDate == DateTime.MaxValue) return;
            LoanInterestSetting lis = loanInterestSettings[settingNdx];


            // A rate type other than annual is reported through AdjustInterestSetting, but the
            // charge is still computed from GetInterestRate.
            if ((lis.InterestType != LoanInterestTypes.AnnualRate) && (minimumValidAdbSetting < settingNdx))
            {
                minimumValidAdbSetting = settingNdx;
                dailyInterestPerformer.AdjustInterestSetting(lis.LoanInterestID, RecordID.LoanInterestSetting, "Average Daily Balance interest calculations must be " +
                    LoanInterestTypes.AnnualRate.ToString() + ", but an interest record is set to " + lis.InterestType.ToString());
            }

            // dd becomes the daily factor for the setting's schedule type times the annual rate as
            // a fraction; with a 12% rate it is the factor times 0.12.
            double dd = CalculatorManager.GetDailyFactor(lis.ScheduleType, ddInterestModifier, dailyInterestPerformer.PortfolioInterface.PortfolioSettings.InterestModifier);
            double annualPercentage = lis.GetInterestRate(dailyDate, dailyInterestPerformer.PortfolioInterface);
            dd *= annualPercentage / 100;

            double adb = GetADB(dailyInterestPerformer);

            // The truncated charge is raised to the setting's minimum, then the fixed amount is
            // added; for example, a computed 3.40 with a minimum of 5 and a fixed amount of 1
            // gives 6.
            double dailyInterest = dailyInterestPerformer.PortfolioInterface.PortfolioSettings.TruncateCurrency(adb * dd);
            dailyInterest = Math.Max(dailyInterest, lis.MinimumCharge);
            dailyInterest += lis.AdditionalFixedAmount;
            dailyInterest = dailyInterestPerformer.PortfolioInterface.PortfolioSettings.TruncateCurrency(dailyInterest);

            if (dailyInterest == 0) return;

            string desc = ("Finance Charge (ADB: " + dailyInterestPerformer.PortfolioInterface.PortfolioSettings.FormatCurrency(adb) +
                " @ " + dailyInterestPerformer.PortfolioInterface.PortfolioSettings.FormatPercentage(annualPercentage) + "%) " + lis.Description).Trim();

            dailyInterestPerformer.GenerateTransaction(AccountType.Interest, dailyInterest, dailyDate,
             loanInterestSettings[settingNdx].LoanInterestID, RecordID.LoanInterestSetting, desc);

            // With compounding on, the same charge is also posted to the interest-bearing account,
            // between the Interest and Ledger entries.
            if (this.InterestSheduleIsAsset)
            {
                dailyInterestPerformer.GenerateTransaction(AccountType.InterestBearing, dailyInterest, dailyDate,
                    loanInterestSettings[settingNdx].LoanInterestID, RecordID.LoanInterestSetting, desc);
            }

            dailyInterestPerformer.GenerateTransaction(AccountType.Ledger, dailyInterest, dailyDate,
                    loanInterestSettings[settingNdx].LoanInterestID, RecordID.LoanInterestSetting, desc);
        }

        /// <summary>
        /// Weights each transaction's AccountBalance by the days it stands between LastInterestDate
        /// and NextDate. It walks the list from its end, so it relies on the list being in date
        /// order. A transaction on or before LastInterestDate is clamped to that date, covers the
        /// opening days and ends the walk. Of several transactions on one date, only the last in
        /// the list counts. Example: a period from Jan 1 to Jan 31, with a balance of 1000 from Jan
        /// 1 and 500 from Jan 16, gives (15*500 + 15*1000)/30 = 750.
        /// </summary>
        private double GetADB(LoanTransactionEngine dailyInterestPerformer)
        {
            TimeSpan ts;
            ts = NextDate.Subtract(LastInterestDate);
            int totalDays = ts.Days;
            double adb = 0;
            DateTime day = NextDate;
            for (int trNdx = dailyInterestPerformer.LoanTransactionList.Count - 1; (day > LastInterestDate) && (trNdx >= 0); trNdx--)
            {
                DateTime st = Evlatia.Common.MaxDate(dailyInterestPerformer.LoanTransactionList[trNdx].TransactionDate, LastInterestDate);
                // Transactions after NextDate are skipped, so the period end stays at NextDate.
                if (st > day) continue;
                ts = day.Subtract(st);
                int numDays = ts.Days;
                if (numDays > 0) adb += numDays * dailyInterestPerformer.LoanTransactionList[trNdx].AccountBalance;
                day = st;
            }

            // A zero-day period (an interest date on the first disbursement) has no balance to
            // average.
            return totalDays > 0 ? adb / totalDays : 0;
        }

        public void Unload(LoanTransactionEngine dailyInterestPerformer, IPortfolioAccess portfolioAccess)
        {
            // no-op
        }

        /// <summary>
        /// Sets DailyInterest to the interest from the last interest-setting ledger entry on or
        /// before startQuote up to startQuote, using the average balance over that span, and sets
        /// PerDiemInterest to one day at that average.
        /// </summary>
        public void QuotePayoff(LoanTransactionEngine dailyInterestPerformer, DateTime startQuote, DateTime dateRangeQuote, LoanPayoff payoff)
        {
            DateTime quoteDateRange = startQuote;
            payoff.DailyInterest = 0;
            payoff.DailyInterestDescription = "Not Applicable";

            if ((dailyInterestPerformer.LedgerTransactionList.Count < 1) || (dailyInterestPerformer.InterestTransactionList.Count < 1)) return;

            // LastOrDefault picks the last setting starting on or before the quote date, which is
            // the one in effect if the list is ordered by FirstInstance.
            LoanInterestSetting lis = loanInterestSettings.LastOrDefault(lr => lr.FirstInstance <= quoteDateRange);
            if (lis == null) return;

            if (lis.InterestType != LoanInterestTypes.AnnualRate) return;

            LoanTransaction lt = dailyInterestPerformer.LedgerTransactionList.LastOrDefault(lr => lr.TransactionDate <= quoteDateRange && lr.SourceRecordType == RecordID.LoanInterestSetting);
            if ((lt == null) && !dailyInterestPerformer.LoanTransactionList.Any()) return;
            if ((lt == null) && dailyInterestPerformer.LoanTransactionList.Any())
            {
                this.LastInterestDate = dailyInterestPerformer.LoanTransactionList.First().TransactionDate;
            }
            else
            {
                LastInterestDate = lt.TransactionDate;
            }

            // LastInterestDate and mnextDate are overwritten so that GetADB averages from the last
            // charge to the quote date; the schedule position held in them is replaced.
            this.mnextDate = quoteDateRange;

            double adb = GetADB(dailyInterestPerformer);

            payoff.PerDiemInterest = dailyInterestPerformer.PortfolioInterface.PortfolioSettings.TruncateCurrency(CalculatorManager.GetDailyFactor(dailyInterestPerformer.LoanRecord.DailyInterestModifier,
                dailyInterestPerformer.PortfolioInterface.PortfolioSettings.InterestModifier) * lis.GetInterestRate(quoteDateRange, dailyInterestPerformer.PortfolioInterface) / 100 * adb);

            if (payoff.InterestOnDayOfClosing) quoteDateRange = quoteDateRange.AddDays(1);
            // Example: a last charge on Mar 1 and a quote on Mar 11 give 10 days, or 11 when
            // interest runs through the day of closing.
            double daysRemaining = Math.Floor(quoteDateRange.Subtract(LastInterestDate).TotalDays);
            if (daysRemaining <= 0) return;

            // This total is truncated once, after multiplying by the day count, so it can differ
            // by rounding from PerDiemInterest times the days.
            double di = dailyInterestPerformer.PortfolioInterface.PortfolioSettings.TruncateCurrency(CalculatorManager.GetDailyFactor(dailyInterestPerformer.LoanRecord.DailyInterestModifier,
                dailyInterestPerformer.PortfolioInterface.PortfolioSettings.InterestModifier) *
                lis.GetInterestRate(quoteDateRange, dailyInterestPerformer.PortfolioInterface) / 100 * adb * daysRemaining);

            if (di <= 0) return;

            payoff.DailyInterest = di;
            payoff.DailyInterestDescription = dailyInterestPerformer.PortfolioInterface.PortfolioSettings.FormatCurrency(di) + " (" +
                dailyInterestPerformer.PortfolioInterface.PortfolioSettings.FormatCurrency(adb) + " ADB @ " + dailyInterestPerformer.PortfolioInterface.PortfolioSettings.FormatPercentage(lis.GetInterestRate(quoteDateRange, dailyInterestPerformer.PortfolioInterface)) + " for " + daysRemaining.ToString("N0") + " days)";
        }

        public void setStartingDate(LoanTransactionEngine dailyInterestPerformer, DateTime nextDate, DateTime rollOverDate)
        {
            // Only the schedule position moves, and no charges are posted for the skipped dates.
            ScheduleForward(nextDate);
        }
    }
}
