/*
 * Posts precomputed interest once, on the activation date, and quotes the unearned interest under
 * the rule of 78s for a payoff. setStartingDate sets activationDate, which is also NextDate, to
 * lastMonth or DateTime.MaxValue. PerformTansaction fires only on that exact date and then sets
 * the date to MaxValue, so it posts at most once. GetRuleOf78 reads the due dates and the
 * loan-sourced transaction history.
 */
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using System.Linq;
using System;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3;
using FendaFen;
using MineDex;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

public class RuleOf78 : ILoanModule
{
    bool keepInterest;
    DateTime activationDate;
    double lastUnearnedInterest;
    DateTime lastMonth;

    public DateTime NextDate {
        get {
            return activationDate;
        }
    }
    public void PerformTansaction(CalculatorContext ccntxt, DateTime TODAY) {
        if (TODAY == NextDate && NextDate < DateTime.MaxValue) {
            // The amount posted is the schedule's next amount minus lastUnearnedInterest; a zero
            // result only switches the module off.
            double intr = Common.Round(ccntxt.ScheduledPayments.rpMod.NextAmount() - lastUnearnedInterest);
            if (intr == 0) {
                activationDate = DateTime.MaxValue;
                return;
            }
            ccntxt.AddTransaction(AccountType.Interest, intr, TODAY, ccntxt.Loan.LoanID, RecordID.Loan, "Precomputed Interest");
            ccntxt.AddTransaction(AccountType.Ledger, intr, TODAY, ccntxt.Loan.LoanID, RecordID.Loan, "Precomputed Interest");
            activationDate = DateTime.MaxValue;
        }

    }

    public void PreInitialize(CalculatorContext context, IPortfolioAccess portfolio, Loan loan)
    { 
    }

    public void QuotePayoff(CalculatorContext payoff, DateTime untilWhen, DateTime payoffDate, PayoffQuote PayoffQuote) {
        // Unless keepInterest is set, the quote keeps the values it arrived with.
        if (!keepInterest) return;
        PayoffQuote.DailyInterest = GetRuleOf78(payoff, untilWhen);
        if (PayoffQuote.DailyInterest != 0) {
            PayoffQuote.DailyInterestDescription = "Rule of 78s Unearned Interest";
        }
    }

    /// <summary>
    /// Uses sum-of-digits weights. With 12 dues and 3 passed, the total weight is 78 and the passed
    /// weight is 12+11+10=33. With scheduled interest I, the result is -(I - 33/78·I) = -45/78·I,
    /// which is the unearned share, returned as a negative amount.
    /// </summary>
    public double GetRuleOf78(CalculatorContext instance, DateTime TODAY)
    {

        if (!instance.ScheduledPayments.HasDueDates)
        {
            return 0;
        }


        int totalPayments = instance.ScheduledPayments.DueDates.Count(t => t <= TODAY);
        int totalDues = instance.ScheduledPayments.DueDates.Count();
        // Total interest is the sum of every transaction sourced from the loan record.
        double totalScheduledInterest = instance.TransactionHistory.Where(t => t.SourceRecordType == RecordID.Loan).Sum(t => t.Amount);

        long totalAdjustmentPayments = 0;
        long totalDuePayments = 0;
        for (long i = 0; i < totalDues; i++)
        {
            long totalPaymentsLeft = totalDues - i;
            if (i < totalPayments) totalAdjustmentPayments += totalPaymentsLeft;
            totalDuePayments += totalPaymentsLeft;
        }
        double percentNotAdjusted = (double)totalAdjustmentPayments / totalDuePayments;

        return Common.Round(-(totalScheduledInterest - percentNotAdjusted * totalScheduledInterest));
    }

    public void Unload(CalculatorContext context, IPortfolioAccess pa) {
        
    } 
    public void setStartingDate(CalculatorContext newLoan, DateTime splitDate, DateTime originalDate) {
       
        // A split after lastMonth means no precomputed interest is posted.
        if (splitDate > lastMonth) {
            activationDate = DateTime.MaxValue;
            return;
        }
        activationDate = lastMonth;
        
    }

}
