/*
 * Posts dated loan adjustments from the processor's data through a cursor, nextIndex, that only
 * moves forward. Each adjustment reaching the processing date is posted to its own account and
 * then mirrored to InterestBearing, Ledger and AmountDue according to the account groups below.
 * Initialize must run first to load the list, and setStartingDate repositions the cursor. NextDate
 * reports the date of the next unposted adjustment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.Calculator
{
    public class LoanAdjustmentModule : ILoanModule
    {
        private List<LoanAdjustment> payOffs;
        private int nextIndex;
        private bool principalBearsInterest;
        private DateTime nextDate;
        /// <summary>
        /// Accounts mirrored into InterestBearing when interest compounds; otherwise the
        /// single-element InterestBearings array is checked instead.
        /// </summary>
        private static AccountType[] Principles = new AccountType[] { AccountType.Principal, AccountType.Interest, AccountType.Fees }; // Add to interestbearing
        private static AccountType[] InterestBearings = new AccountType[1]; // Add to interestbearing
        private static AccountType[] Ledgers = new AccountType[] { AccountType.Principal, AccountType.Fees, AccountType.Interest, AccountType.InterestBearing }; // Add to ledger
        /// <summary>
        /// Example: a 20 Fees adjustment on a compounding loan posts four times: Fees,
        /// InterestBearing, Ledger and AmountDue.
        /// </summary>
        private static AccountType[] EscrowDues = new AccountType[] { AccountType.Fees, AccountType.EscrowDue }; // Add to Amount due

        public DateTime NextDate { get { return nextDate; } }

        public LoanAdjustmentModule() { }

        public void PreInitialize(TransactionProcessor Processor, IPortfolioAccess Portfolio, Loan Loan) { }

        /// <summary>
        /// Interest and fee adjustments also move the interest-bearing balance when the loan's
        /// interest compounds.
        /// </summary>
        public void Initialize(TransactionProcessor Processor, IPortfolioAccess Portfolio, Loan Loan)
        {
            payOffs = Processor.Data.Adjustments;
            principalBearsInterest = Loan.CompoundingInterest;
        }

        public void PerformTansaction(TransactionProcessor Processor, DateTime Date)
        {
            // Adjustments are taken in list order, including ones dated exactly Date, stopping at
            // the first one dated after Date.
            for (; nextIndex < payOffs.Count && payOffs[nextIndex].AdjustmentDate <= Date; nextIndex++)
            {
                LoanAdjustment adjustment = payOffs[nextIndex];
                // The for increment still advances the cursor, so a skipped discount is never
                // revisited.
                if (adjustment.Account == AccountType.InvestorDiscount) { continue; } // Investor discounts are not posted
                Processor.PostTransaction(adjustment.Account, adjustment.Amount, adjustment.AdjustmentDate, adjustment.AdjustmentID, RecordID.LoanAdjustment, adjustment.Description);
                AccountType[] bearing = principalBearsInterest ? Principles : InterestBearings;
                if (bearing.Contains(adjustment.Account))
                {
                    Processor.PostTransaction(AccountType.InterestBearing, adjustment.Amount, adjustment.AdjustmentDate, adjustment.AdjustmentID, RecordID.LoanAdjustment, adjustment.Description);
                }
                if (Ledgers.Contains(adjustment.Account))
                {
                    Processor.PostTransaction(AccountType.Ledger, adjustment.Amount, adjustment.AdjustmentDate, adjustment.AdjustmentID, RecordID.LoanAdjustment, adjustment.Description);
                }
                if (EscrowDues.Contains(adjustment.Account))
                {
                    Processor.PostTransaction(AccountType.AmountDue, adjustment.Amount, adjustment.AdjustmentDate, adjustment.AdjustmentID, RecordID.LoanAdjustment, adjustment.Description);
                }
            }
            // MaxValue once every adjustment is passed, telling the processor nothing more is due
            // from this module.
            nextDate = nextIndex < payOffs.Count ? payOffs[nextIndex].AdjustmentDate : DateTime.MaxValue;
        }

        public void Unload(TransactionProcessor Processor, IPortfolioAccess Portfolio) { }

        public void QuotePayoff(TransactionProcessor Processor, DateTime StartDate, DateTime PayoffDate, PayoffQuote Quote) { }

        public void setStartingDate(TransactionProcessor Processor, DateTime StartDate, DateTime EndDate)
        {
            nextIndex = 0;
            // Strict comparison keeps adjustments dated exactly on StartDate pending, so the next
            // PerformTansaction posts them.
            while (nextIndex < payOffs.Count && payOffs[nextIndex].AdjustmentDate < StartDate) { nextIndex++; }
            nextDate = nextIndex < payOffs.Count ? payOffs[nextIndex].AdjustmentDate : DateTime.MaxValue;
        }
    }
}
