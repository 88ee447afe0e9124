/*
 * Posts finance charges on each due date from the average daily balance of the interest-bearing
 * history since the previous charge, and quotes accrued interest for a payoff. payMode indexes
 * dueDates to give nextInterestDate, and ptr selects the interest setting in effect.
 * PerformTansaction charges each due date that has been reached, then moves lastInterestDate up to
 * that date, so consecutive windows meet end to start. GetAverageDailyBalance reads that shared
 * window. QuotePayoff overwrites both window dates for its own period, and setStartingDate skips
 * due dates that fall before a start date.
 */
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using System.Collections.Generic;
using System.Linq;
using System;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3;
using FendaFen;





class AverageDailyBalance : ILoanModule
{
    /// <summary>
    /// Index into interest of the setting in effect; it only moves forward.
    /// </summary>
    int ptr;
    #region DataSources
    List<LoanInterestSetting> interest;
    DateTime nextInterestDate;
    DateTime lastInterestDate;
    /// <summary>
    /// Index into dueDates of the current nextInterestDate; past the end of the list,
    /// nextInterestDate becomes DateTime.MaxValue, which stops all charging.
    /// </summary>
    int payMode;
    List<DateTime> dueDates;
    bool AddToBalance;
    DailyInterestModifier rpMod;
    #endregion
    public DateTime NextDate { get { return nextInterestDate; } }
    /// <summary>
    /// Highest setting index already reported as non-annual, so each bad setting raises one
    /// exception however many times it is charged.
    /// </summary>
    int lastPtr = -1;
    DateTime FromDate;

    public void PreInitialize(CalculatorContext context, IPortfolioAccess portfolio, Loan LoanWorkingCopy)
    {

    }

    public void PerformTansaction(CalculatorContext LoanProcessor, DateTime TODAY) {

        if (TODAY < nextInterestDate) return;
        // Advances to the last interest setting whose first instance is strictly before the charge
        // date, so a setting starting on the charge date is not used until the next charge.
        while (ptr < interest.Count - 1 && interest[ptr + 1].FirstInstance < nextInterestDate) {
            ptr++; 
        }

        // Catches up every due date that has been reached in one call; for example, if TODAY is
        // past two due dates, both are charged in date order.
        while (TODAY >= nextInterestDate) {
            // Advances again for each due date, because a later charge date can reach a later
            // setting.
            while (ptr < interest.Count - 1 && interest[ptr + 1].FirstInstance < nextInterestDate) {
                ptr++;
            }
            ChargeDaysInterest(LoanProcessor, nextInterestDate);
            // Set after charging because GetAverageDailyBalance reads the old window; the next
            // window then starts at this charge date.
            lastInterestDate = NextDate;
            payMode++;
            if (payMode < dueDates.Count) nextInterestDate = dueDates[payMode];
            else nextInterestDate = DateTime.MaxValue; ;
        }
    }

    private void findSpot(DateTime TODAY) {
        // Skips only due dates strictly before TODAY, so a due date equal to the start date is
        // still charged.
        while (NextDate < TODAY && NextDate != DateTime.MaxValue) {
            lastInterestDate = NextDate;
            payMode++;
            if (payMode < dueDates.Count) nextInterestDate = dueDates[payMode];
            else nextInterestDate = DateTime.MaxValue; ;
        }
    }

    private void ChargeDaysInterest(CalculatorContext context, DateTime chargeDate)
    {
        // MaxValue marks the end of the due dates, so nothing is charged.
        if (chargeDate == DateTime.MaxValue)
        {
            return;
        }
        var setting = interest[ptr];
        if (setting.InterestType != LoanInterestTypes.AnnualRate) // don't support daily interest here
        {
            // The exception is recorded, but the charge below still uses this setting.
            if (lastPtr < ptr) {
                lastPtr = ptr;
                context.AddException(setting.LoanInterestID, RecordID.LoanInterestSetting, "Average Daily Balance interest calculations must be " + LoanInterestTypes.AnnualRate.ToString() + ", but an interest record is set to " + setting.InterestType.ToString());
            }

        }
        double periodRate = CalculatorManager.GetInterestSchedule(setting.ScheduleType, rpMod);
        double rate = setting.GetInterestRateForDate(chargeDate, context.ConvertToAnnualRate);
        // For example, a schedule factor of 1/12 and a rate of 18 give 0.015, so an average
        // balance of 1000 charges 15.
        periodRate *= rate / 100;
        double averageBalance = GetAverageDailyBalance(context);
         double charge = Common.Round(averageBalance * periodRate);
        // The minimum applies before the fixed amount is added: a computed 2.00 with a minimum of
        // 5 and a fixed amount of 1 posts 6.
        charge = Math.Max(charge, setting.MinimumCharge);
        charge += setting.AdditionalFixedAmount;
        charge = Common.Round(charge);
        if (charge == 0) {
            return;
        }
        string description = ("Finance Charge (ADB: " + Common.CurrencyFormat(averageBalance) + " @ " + Common.PercentFormat(rate) + "%) " + setting.Description).Trim();
        context.AddTransaction(AccountType.Interest, charge, chargeDate, interest[ptr].LoanInterestID, RecordID.LoanInterestSetting, description);
        // The charge can also be added to the interest-bearing balance, so it is included in later
        // averages.
        if (AddToBalance)
        {
            context.AddTransaction(AccountType.InterestBearing, charge, chargeDate, interest[ptr].LoanInterestID, RecordID.LoanInterestSetting, description);
        }
        context.AddTransaction(AccountType.Ledger, charge, chargeDate, interest[ptr].LoanInterestID, RecordID.LoanInterestSetting, description);
    }

    

    /// <summary>
    /// Walks InterestBearingHistory from newest to oldest and weights each entry's balance by the
    /// days from its date, clamped to lastInterestDate, up to the next later date. This relies on
    /// the history being in date order. Days before the earliest entry add nothing, yet they still
    /// count in the divisor.
    /// </summary>
    private double GetAverageDailyBalance(CalculatorContext context)
    {
        TimeSpan k = nextInterestDate.Subtract(lastInterestDate);
        int daysInterval = k.Days;
        double totalBalance = 0;
        DateTime prevdate = nextInterestDate;
        // Example: a window of Jan 1 to Jan 31 is 30 days. A balance of 400 on Jan 21 gives 10
        // days, or 4000. An older balance of 1000 is clamped to Jan 1 and gives 20 days, or 20000.
        // The total 24000 divided by 30 gives 800.
        for (int i = context.InterestBearingHistory.Count - 1; prevdate > lastInterestDate && i >= 0; i--)
        {
            DateTime curdate = Evlatia.Common.GetMax(context.InterestBearingHistory[i].TransactionDate, lastInterestDate);
            // Entries dated after the window end are ignored.
            if (curdate > prevdate) continue;
            k = prevdate.Subtract(curdate);
            int days = k.Days;
            if (days > 0)
                totalBalance += days * context.InterestBearingHistory[i].AccountBalance;
            prevdate = curdate;
        }
        // Returns zero when both dates are the same day.
        return daysInterval > 0 ? totalBalance / daysInterval : 0;
    }



    public void Unload(CalculatorContext context, IPortfolioAccess portfolio)
    {
        
    }

    /// <summary>
    /// Uses the setting in effect at untilDate. The window starts at the last interest-setting
    /// transaction, or at the first interest-bearing entry if there is none, and it changes the
    /// same window fields that PerformTansaction uses.
    /// </summary>
    public void QuotePayoff(CalculatorContext context, DateTime untilDate, DateTime payoffDate, PayoffQuote PayoffQuote) {
        var until = untilDate;
        
        PayoffQuote.DailyInterest = 0;
        PayoffQuote.DailyInterestDescription = "Not Applicable";

        if (context.AllTransactions.Count < 1 || context.TransactionHistory.Count < 1) return;


        var setting = interest.LastOrDefault(t => t.FirstInstance <= until);
        if (setting == null) return;
        if (setting.InterestType != LoanInterestTypes.AnnualRate) return; //currently only support interest type annual



        var lastTransaction = context.AllTransactions.LastOrDefault(t => t.TransactionDate <= until && t.SourceRecordType == RecordID.LoanInterestSetting);
        if (lastTransaction == null && !context.InterestBearingHistory.Any()) return;
        if (lastTransaction == null && context.InterestBearingHistory.Any()) {
            lastInterestDate = context.InterestBearingHistory.First().TransactionDate;
        } else {
            lastInterestDate = lastTransaction.TransactionDate;
        }
        nextInterestDate = until;

        double averageBalance = GetAverageDailyBalance(context);
        // The per-diem uses the loan's DailyInterestModifier and not rpMod.
        PayoffQuote.PerDiemInterest = Common.Round(CalculatorManager.GetInterestSchedule(context.Loan.DailyInterestModifier) * setting.GetInterestRateForDate(until, context.ConvertToAnnualRate) / 100 * averageBalance);
        // The extra closing day changes only the day count; the average balance was already taken
        // up to the original date.
        if (PayoffQuote.InterestOnDayOfClosing) until = until.AddDays(1);

        // For example, Mar 1 to Mar 16 gives 15 days, or 16 with interest on the closing day.
        double days = Math.Floor(until.Subtract(lastInterestDate).TotalDays);
        if (days <= 0) return;
        double accruedInterest = Common.Round(CalculatorManager.GetInterestSchedule(context.Loan.DailyInterestModifier) * setting.GetInterestRateForDate(until, context.ConvertToAnnualRate) / 100 * averageBalance * days);
        if (accruedInterest <= 0) return;
        PayoffQuote.DailyInterest = accruedInterest;
        PayoffQuote.DailyInterestDescription = Common.CurrencyFormat(accruedInterest) + " (" + Common.CurrencyFormat(averageBalance) + " ADB @ " + Common.PercentFormat(setting.GetInterestRateForDate(until, context.ConvertToAnnualRate)) + " for " + days.ToString("N0") + " days)";
    }

    public void setStartingDate(CalculatorContext context, DateTime startDate, DateTime originalDate)
    {
        findSpot(startDate);
    }
}
