/*
 * Issues an extra amount-due transaction when a payment-setting charge is committed and payments
 * made since the last due date do not cover a negative running balance. Initialize shares the
 * loan's payment list and hooks CommitTransaction. Each qualifying commit runs
 * AdjustAmountDueForOverpayment once per date, moving forward only. That method weighs regular,
 * interest-only and payoff payments against the charge plus escrow. PreInitialize must run first
 * so the settings and future-days flag exist before any commit arrives, and Unload detaches the
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.Calculator
{
    public class CompletePayoff_Calculator : ILoanModule
    {
        List<Payment> Payments;
        bool IgnoreFutureDays;
        PortfolioSetting Settings;
        Guid LoanID;

        /// <summary>
        /// Always MaxValue, so this module never asks to be scheduled and works only through the
        /// commit event.
        /// </summary>
        public DateTime NextDate { get { return DateTime.MaxValue; } }

        public void PreInitialize(LoanEvents LEvents, IPortfolioAccess Portfolio, Loan ParentLoan)
        {
            Settings = Portfolio.PortfolioSettings;
            this.IgnoreFutureDays = ParentLoan.IgnoreFutureDaysForOverpayment;
        }

        /// <summary>
        /// Takes the loan's payments and checks each billed regular payment for an overpayment.
        /// </summary>
        public void Initialize(LoanEvents LEvents, IPortfolioAccess Portfolio, Loan ParentLoan)
        {
            Payments = LEvents.Data.Payments;
            LoanID = ParentLoan.LoanID;
            LEvents.CommitTransaction += OnTransactionCommitted;
        }

        void OnTransactionCommitted(LoanEvents Event, MoneylenderEntities3.Records.AccountType Account, double SourceValue, DateTime EffectiveDate, RecordID SourceType, Guid SourceId)
        {
            if (SourceType != RecordID.LoanPaymentSetting)
                return;
            AdjustAmountDueForOverpayment(Event, EffectiveDate, SourceValue);
        }

        /// <summary>
        /// Latest effective date handled so far; a commit on the same or an earlier date is
        /// skipped, so each charge date gets at most one adjustment.
        /// </summary>
        private DateTime CurrentIssueDate = DateTime.MinValue;
        void AdjustAmountDueForOverpayment(LoanEvents LEvents, DateTime EffectiveDate, double OldBalance)
        {
            if (EffectiveDate <= CurrentIssueDate)
                return;

            CurrentIssueDate = EffectiveDate;

            if (!LEvents.RawLoan.HasDueDates || LEvents.RawLoan.DueDates.Count < 1)
                return;

            if (!LEvents.RawLoan.DueDates.Any(k => k < EffectiveDate))
                return;

            var DateChargedTill = LEvents.RawLoan.DueDates.LastOrDefault(k => k < EffectiveDate);

            var LastAmountDue = LEvents.ActiveTransactions.LastOrDefault(k => k.TransactionDate < EffectiveDate);

            // Only a negative balance counts as owed, and amountdue is its magnitude.
            if (LastAmountDue == null || LastAmountDue.AccountBalance >= 0)
                return;
            var amountdue = -LastAmountDue.AccountBalance;
            var applyablepayments = Payments.Where(k => k.PaymentDate > DateChargedTill && k.PaymentDate < EffectiveDate && (k.PaymentType == PaymentTypes.Regular || k.PaymentType == PaymentTypes.InterestOnly || k.PaymentType == PaymentTypes.Payoff)).ToList();

            // The committed charge's SourceValue plus that date's escrow charge caps how much
            // payment can offset the amount due.
            var totalescrowcharge = OldBalance + LEvents.RawLoan.GetEscrowCharge(EffectiveDate);
            //User can choose to past the amount due or not. Only past these allowable days if there was
            //no overpayment last cycle.
            var mindueallowed = EffectiveDate.AddDays(-Settings.FutureDaysforAmountDue);

            // With this flag set, mindueallowed equals EffectiveDate, and applyable payments are
            // all dated before it, so the single-payment branch is never taken and the whole
            // amountdue is reissued.
            if (IgnoreFutureDays)//Settings will override overpayment effect.
                mindueallowed = EffectiveDate;

            LastAmountDue = LEvents.ActiveTransactions.LastOrDefault(k => k.TransactionDate <= DateChargedTill);
            // If the balance was settled at the last due date, a lone payment must also fall after
            // that due date to count.
            if (LastAmountDue != null && LastAmountDue.AccountBalance <= 0)
                mindueallowed = Evlatia.Common.MaxDate(mindueallowed, DateChargedTill.AddDays(1));


            double remainingdue = 0;
            //We do not look at anything except the final payment for an overpayment. Only the final payment day can be applied. We apply the latest payment as the necessary only.
            if (applyablepayments.Count > 1)
            {
                double totalamountneeded = 0;
                // Starts at index 1, so the first payment in list order is left out. Example:
                // amountdue 500, cap 300, remaining payments 400 gives max(0, 500 - 300) = 200.
                for (int i = 1; i < applyablepayments.Count; i++)
                {
                    totalamountneeded += applyablepayments[i].Amount;
                }

                remainingdue = Math.Max(0, amountdue - Math.Min(totalescrowcharge, totalamountneeded));
            }
            else if (applyablepayments.Count == 1 && applyablepayments[0].PaymentDate > mindueallowed)
            {
                var applyableamount = applyablepayments[0].Amount;
                remainingdue = Settings.ApplyFractionsToAmountDue(Math.Max(0, amountdue - Math.Min(totalescrowcharge, applyableamount)));
            }
            else
             remainingdue = amountdue;

            // A result of zero issues nothing.
            if (remainingdue > 0)
                LEvents.IssueTransaction(AccountType.AmountDue, remainingdue, EffectiveDate, LoanID, RecordID.Loan, "Amount Due Adjustment for Overpayment");
        }

        public void PerformTansaction(LoanEvents LEvents, DateTime EffectiveDate) { }

        public void Unload(LoanEvents LEvents, IPortfolioAccess Portfolio)
        {
            LEvents.CommitTransaction -= OnTransactionCommitted;
        }


        public void QuotePayoff(LoanEvents LEvents, DateTime AsOfDate, DateTime PayoffDate, LoanQuoteState LoanState) { }

        public void setStartingDate(LoanEvents LEvents, DateTime StartingDate, DateTime OriginalDate)
        {
        }
    }
}
