/*
 * Books a loan's precomputed interest once, as matching Interest and Ledger entries on the first
 * disbursement date. For a payoff quote, it returns the unearned part of that interest by the rule
 * of 78s as a negative amount. PreInitialize must run first, since it supplies the portfolio
 * settings used for truncation; setStartingDate then decides whether the booking date is still
 * ahead.
 */
using MoneylenderEntities3.Records;
using System;
using System.Linq;

namespace MoneylenderEntities3.Calculator
{
    public class RuleOf78Module : ILoanModule
    {
        public DateTime NextDate => mnextDate;

        /// <summary>
        /// Set from the loan's rule-of-78s flag; without it QuotePayoff rebates nothing.
        /// </summary>
        private bool ActivateModule;

        private DateTime mnextDate;

        private double initialInterest;

        /// <summary>
        /// Earliest principal disbursement date, or DateTime.MaxValue when there is no principal,
        /// which leaves nothing to book.
        /// </summary>
        private DateTime RollOverDate;

        private IPortfolioSettings portfSettings;

        /// <summary>
        /// The precomputed interest is booked on the first disbursement; the payoff quote rebates
        /// unearned interest by the rule of 78s when the loan uses it.
        /// </summary>
        public void Initialize(LoanTransactionEngine dailyInterestPerformer, IPortfolioAccess portfolioAccess, Loan recordInterest)
        {
            ActivateModule = recordInterest.RuleOf78s;
            RollOverDate = dailyInterestPerformer.Data.Principal.Any() ? dailyInterestPerformer.Data.Principal.Min(principal => principal.DatePaid) : DateTime.MaxValue;
        }

        public void PerformTansaction(LoanTransactionEngine dailyInterestPerformer, DateTime dailyDate)
        {
            // Fires only on the exact booking date and then moves NextDate to MaxValue, so the
            // interest is booked at most once.
            if ((dailyDate == NextDate) && (NextDate < DateTime.MaxValue))
            {
                // The amount is the original interest from rpMod less initialInterest; a zero
                // result after truncation books nothing.
                double newIntDue = ((dailyInterestPerformer.LoanCalculation.rpMod.GetOriginalInterest()) -
                    initialInterest);

                double intDue = portfSettings.TruncateCurrency(newIntDue);
                if (intDue == 0)
                {
                    mnextDate = DateTime.MaxValue;
                    return;
                }

                dailyInterestPerformer.GenerateTransaction(AccountType.Interest, intDue, dailyDate,
                    dailyInterestPerformer.LoanRecord.LoanID, RecordID.Loan, "Precomputed Interest");

                dailyInterestPerformer.GenerateTransaction(AccountType.Ledger, intDue, dailyDate,
                    dailyInterestPerformer.LoanRecord.LoanID, RecordID.Loan, "Precomputed Interest");

                mnextDate = DateTime.MaxValue;
            }
        }

        public void PreInitialize(LoanTransactionEngine dailyInterestPerformer, IPortfolioAccess portfolioAccess, Loan recordInterest)
        {
            this.portfSettings = portfolioAccess.PortfolioSettings;
        }

        public void QuotePayoff(LoanTransactionEngine dailyInterestPerformer, DateTime startQuote, DateTime dateRangeQuote, LoanPayoff payoff)
        {
            if (this.ActivateModule == false) return;
            // The rebate replaces DailyInterest; the description is set only when the rebate is
            // nonzero.
            payoff.DailyInterest = UnearnedInterestSpecial(dailyInterestPerformer, startQuote);
            if (payoff.DailyInterest != 0)
                payoff.DailyInterestDescription = "Rule of 78s Unearned Interest";
        }

        /// <summary>
        /// Calculate the unearned interest by the Rule of 78s. Each installment is weighted by the number of installments
        /// remaining at its due date; the interest earned is the share of the weights of the installments already due.
        /// </summary>
        public double UnearnedInterestSpecial(LoanTransactionEngine dailyInterestPerformer, DateTime startQuote)
        {
            if (dailyInterestPerformer.LoanCalculation.HasDueDates == false) return 0;
            // Due dates on or before the quote date count as passed.
            int numPaymentsPassedDue = dailyInterestPerformer.LoanCalculation.DueDates.Count(d => d <= startQuote);
            int totalPayments = dailyInterestPerformer.LoanCalculation.DueDates.Count();

            // Sums only the interest entries sourced from the loan record, such as those
            // PerformTansaction books.
            double total = dailyInterestPerformer.InterestTransactionList.Where(lr => lr.SourceRecordType == RecordID.Loan).Sum(lt => lt.Amount);

            double weightedNumerator = 0, weightedPayment = 0;

            // Installment ndx has the weight totalPayments - ndx; with 12 installments the weights
            // run from 12 down to 1 and sum to 78. If 3 have passed, their weights 12+11+10 = 33
            // are earned, so 780 of interest leaves 780 - 780*33/78 = 450 unearned, returned as
            // -450.
            for (int ndx = 0; ndx < totalPayments; ndx++)
            {
                long weightFind = totalPayments - ndx;
                if (ndx < numPaymentsPassedDue)
                    weightedNumerator += weightFind;

                weightedPayment += weightFind;
            }

            return portfSettings.TruncateCurrency(
                -(total - (total * (weightedNumerator / weightedPayment))));
        }

        public void Unload(LoanTransactionEngine dailyInterestPerformer, IPortfolioAccess portfolioAccess)
        {
            // No action
        }

        public void setStartingDate(LoanTransactionEngine dailyInterestPerformer, DateTime nextDate, DateTime rollOverDate)
        {
            // A start after the disbursement date means the booking date has already gone by, so
            // nothing is booked; otherwise the booking waits for that date.
            if (nextDate > this.RollOverDate)
            {
                mnextDate = DateTime.MaxValue;
                return;
            }
            mnextDate = this.RollOverDate;
        }
    }
}
