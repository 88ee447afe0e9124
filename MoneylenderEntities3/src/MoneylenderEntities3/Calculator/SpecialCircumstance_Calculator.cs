using System;
using System.Linq;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.Calculator
{
    public class SpecialCircumstance_Calculator : ILoanModule
    {
        PortfolioSetting Settings;
        LoanSpecialSetting[] Specials;
        int current;

        public DateTime NextDate
        {
            get
            {
                if (Specials.Length < 1 || current >= Specials.Length)
                    return DateTime.MaxValue;
                return Specials[current].ReturnToNormalDate.AddDays(-1);
            }
        }

        void OnPaymentApplied(LoanEvents Event, double SourceValue, DateTime EffectiveDate, MoneylenderEntities3.PaymentTypes Payment, Payment SourcePayment)
        {
        }

        /// <summary>
        /// Only AmountDue and Ledger transactions are considered; each issued charge is offset by a
        /// negative transaction of the same value.
        /// </summary>
        void OnTransactionIssued(LoanEvents Event, AccountType Account, double SourceValue, DateTime EffectiveDate, RecordID SourceType, Guid SourceId)
        {
            if (Account != AccountType.AmountDue && Account != AccountType.Ledger)
                return;
            if (current >= Specials.Length) return;
            for (int i = current; i < Specials.Length; i++)
            {
                LoanSpecialSetting CurrentSpecial = Specials[i];
                // Specials are walked in order from the current one and the loop stops at the
                // first that has already returned to normal, so the array must be sorted by
                // ReturnToNormalDate.
                if (CurrentSpecial.ReturnToNormalDate <= EffectiveDate)
                    break;
                if (!CurrentSpecial.Forbearance)
                    continue;
                if (CurrentSpecial.ForbearanceBeginningDate > EffectiveDate)
                    continue;
                // Scheduled payment, escrow and late fee charges are reversed while forbearance is
                // active.
                if (SourceType == RecordID.LoanPaymentSetting || SourceType == RecordID.LoanEscrowSetting || SourceType == RecordID.LoanLateFeeSetting)
                    Event.IssueTransaction(Account, -SourceValue, EffectiveDate, CurrentSpecial.SpecialID, RecordID.LoanSpecialSetting, "Waived in forbearance");
                // A positive loan-sourced amount due, such as the overpayment adjustment, is
                // reversed so payments carry forward.
                if (Account == AccountType.AmountDue && SourceType == RecordID.Loan && SourceValue > 0)
                    Event.IssueTransaction(Account, -SourceValue, EffectiveDate, CurrentSpecial.SpecialID, RecordID.LoanSpecialSetting, "Payments carry forward during forbearance.");
            }
        }

        public void PerformTansaction(LoanEvents LEvents, DateTime EffectiveDate)
        {
            if (current >= Specials.Length)
                return;
            // Activation happens on the day before ReturnToNormalDate; looping handles several
            // specials ending on the same date.
            while (EffectiveDate == Specials[current].ReturnToNormalDate.AddDays(-1))
            {
                var Special = Specials[current];

                //The order in which these events are processed does matter.

                //This handles interest that happens during a deferment.
                HandleDeferredInterest(LEvents, Special);
                //This handles escrow payment processing that has been delayed.
                HandleDeferredEscrow(LEvents, Special);
                //This handles resetting the loan and reinstation of late fees.
                HandleReinstatement(LEvents, Special);

                current++;

                if (current >= Specials.Length)
                    return;
            }
        }

        /// <summary>
        /// Only a positive interest balance is handled. Capitalizing moves it into principal and
        /// the interest-bearing balance, while waiving removes it from interest and the ledger.
        /// </summary>
        void HandleDeferredInterest(LoanEvents LEvents, LoanSpecialSetting Special)
        {
            var balance = LEvents.InterestAccount.Balance;
            if (balance <= 0)
                return;

            var ActivationTran = Special.ReturnToNormalDate.AddDays(-1);
            switch (Special.InterestHandling)
            {
                case SpecialInterestHandling.Capitalize:
                    //Remove interest from interest account
                    //Increase Principal and interest bearing by this amount
                    LEvents.IssueTransaction(AccountType.Interest, -balance, ActivationTran, Special.SpecialID, RecordID.LoanSpecialSetting, "Interest Capitalized");
                    LEvents.IssueTransaction(AccountType.Principal, balance, ActivationTran, Special.SpecialID, RecordID.LoanSpecialSetting, "Interest Capitalized");
                    LEvents.IssueTransaction(AccountType.InterestBearing, balance, ActivationTran, Special.SpecialID, RecordID.LoanSpecialSetting, "Interest Capitalized");
                    break;
                case SpecialInterestHandling.Waive:
                    LEvents.IssueTransaction(AccountType.Interest, -balance, ActivationTran, Special.SpecialID, RecordID.LoanSpecialSetting, "Interest Waived");
                    LEvents.IssueTransaction(AccountType.Ledger, -balance, ActivationTran, Special.SpecialID, RecordID.LoanSpecialSetting, "Interest Waived");
                    break;
            }

        }

        void HandleDeferredEscrow(LoanEvents LEvents, LoanSpecialSetting Special)
        {
            var balance = LEvents.EscrowDue.Balance;
            if (balance <= 0)
                return;

            if (Special.EscrowHandling == SpecialEscrowHandling.Waive)
                LEvents.IssueTransaction(AccountType.EscrowDue, -balance, Special.ReturnToNormalDate.AddDays(-1), Special.SpecialID, RecordID.LoanSpecialSetting, "Escrow Payments Waived");
        }

        /// <summary>
        /// Reinstating clears any positive amount due; otherwise captured charges are
        /// reissued at activation.
        /// </summary>
        void HandleReinstatement(LoanEvents LEvents, LoanSpecialSetting Special)
        {
            if (Special.ReinstateLoan)
            {
                var balance = LEvents.AmountDueAccount.Balance;
                if (balance > 0)
                    LEvents.IssueTransaction(AccountType.AmountDue, -balance, Special.ReturnToNormalDate.AddDays(-1), Special.SpecialID, RecordID.LoanSpecialSetting, "Loan Reinstated");
            }
            else
            {   
                //Only thing to do here is to reinstate any payments captured during the forbearance. Forbearance should not recapture some things.
                //All interest would be capitalized and other handling allowed to activate at this date.
                double pushdateamount = 0;

                // This scans backward through active transactions until one predates the
                // forbearance start, so the list must be in date order. It sums payment-setting
                // amounts and, when escrow accrues, escrow-setting amounts, rounding after each
                // addition.
                for (int i = LEvents.ActiveTransactions.Count - 1; i >=0 ; i--)
                {
                    var activetran = LEvents.ActiveTransactions[i];
                    if (activetran.TransactionDate < Special.ForbearanceBeginningDate)
                        break;

                    if (activetran.SourceRecordType == RecordID.LoanPaymentSetting)
                        pushdateamount = Settings.ApplyFractionsToAmountDue(pushdateamount + activetran.Amount);
                    else if (Special.EscrowHandling == SpecialEscrowHandling.Nothing && activetran.SourceRecordType == RecordID.LoanEscrowSetting)
                        pushdateamount = Settings.ApplyFractionsToAmountDue(pushdateamount + activetran.Amount);                    
                }
                //This assumes that even if an escrow payment is found at some point in time, it is not dated from the far future. This should not be a problem since if the system 
                //gets that far along it would need to jump to the next day first. This same sequence will calculate the payments in the future for this payment as well
                if (pushdateamount > 0)
                    LEvents.IssueTransaction(AccountType.AmountDue, pushdateamount, Special.ReturnToNormalDate.AddDays(-1), Special.SpecialID, RecordID.LoanSpecialSetting, "Forbearance Concluded");
            }
        }

        public void PreInitialize(LoanEvents LEvents, IPortfolioAccess Portfolio, Loan ParentLoan)
        {
            Settings = Portfolio.PortfolioSettings;
        }

        /// <summary>
        /// Takes the loan's special circumstances in the order they return to normal, and watches
        /// the postings they waive.
        /// </summary>
        public void Initialize(LoanEvents LEvents, IPortfolioAccess Portfolio, Loan ParentLoan)
        {
            Specials = Portfolio.Matches<LoanSpecialSetting>(special => special.LoanID == ParentLoan.LoanID).OrderBy(special => special.ReturnToNormalDate).ToArray();
            current = 0;
            LEvents.PaymentApplied += OnPaymentApplied;
            LEvents.TransactionIssued += OnTransactionIssued;
        }


        public void QuotePayoff(LoanEvents LEvents, DateTime AsOfDate, DateTime PayoffDate, LoanQuoteState LoanState)
        {

        }

        public void setStartingDate(LoanEvents LEvents, DateTime StartingDate, DateTime EditDate)
        {
            // This skips specials that ended before the starting date. A special whose
            // ReturnToNormalDate equals StartingDate is kept.
            while (current < Specials.Length && Specials[current].ReturnToNormalDate < StartingDate)
                current++;

        }

        public void Unload(LoanEvents LEvents, IPortfolioAccess Portfolio)
        {
            LEvents.PaymentApplied -= OnPaymentApplied;
            LEvents.TransactionIssued -= OnTransactionIssued;
        }
    }
}
