/*
 * Decides on which date each loan payment is handed to ProcessPayment. PerformTansaction drains
 * payments in date order. A payment judged late is parked, together with the due date it missed,
 * in two parallel queues and is processed on that due date; other payments are processed on their
 * own date. A LoanPaymentSetting record from the DoNotPerformTransaction event arms a single check
 * a grace period later that processes upcoming payments early, and NextDate reports these pending
 * dates to the processor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.Calculator
{
    // FEES
    class ClassFees : LoanModule
    {
        private bool hasDueDates;
        Queue<Payment> LatedPayments;
        int GracePeriod;
        /// <summary>
        /// Parallel queues: each held payment and its missed due date are enqueued and dequeued
        /// together.
        /// </summary>
        Queue<DateTime> lateDueDates = new Queue<DateTime>();
        Queue<Payment> latePayments = new Queue<Payment>();
        /// <summary>
        /// Stays MaxValue unless the loan closed Satisfied or Unsatisfied.
        /// </summary>
        DateTime LoanClosedDate = DateTime.MaxValue;
        DateTime nextLateFee = DateTime.MaxValue;
        double minumumPaymentAmount;
        public override DateTime NextDate
        {
            get
            {
                // Held late payments wake on their due date. With no queued payments, a pending
                // once-check date causes no wake-up.
                DateTime heldDate = lateDueDates.Count > 0 ? lateDueDates.Peek() : DateTime.MaxValue;
                if (LatedPayments == null) { return heldDate; }
                if (LatedPayments.Count < 1) { return heldDate; }
                return Evlatia.Common.SOONEST(heldDate, Evlatia.Common.SOONEST(nextLateFee, LatedPayments.Peek().PaymentDate));
            }
        }

        public ClassFees(bool Sector2) : base(Sector2) { }

        public override void Initialize(TransactionProcessor TransactionProcessor, IPortfolioAccess Portfolio, Loan Loan)
        {
            base.Initialize(TransactionProcessor, Portfolio, Loan);
            // int.MinValue on the loan means the portfolio's grace period is used instead.
            GracePeriod = Loan.GracePeriod == int.MinValue ? Portfolio.PortfolioSettings.GracePeriod : Loan.GracePeriod;
            // Without this subscription nextLateFee stays MaxValue and the once-check never runs.
            TransactionProcessor.DoNotPerformTransaction += ReceiveMessage;
            if (Loan.Closed == LoanClosedStatuses.Satisfied || Loan.Closed == LoanClosedStatuses.Unsatisfied) { LoanClosedDate = Loan.ClosedDate; }
            hasDueDates = TransactionProcessor.Loan.HasDueDates;
            LatedPayments = new Queue<Payment>();
            foreach (var p in Payments) { LatedPayments.Enqueue(p); }
        }
        private void ReceiveMessage(TransactionProcessor Processor, AccountType Account, double Amount, DateTime date, RecordID Type, Guid id)
        {
            if (Type != RecordID.LoanPaymentSetting) { return; }
            // Example: a setting dated March 1 with a 10-day grace period arms the check for March
            // 11.
            nextLateFee = date.AddDays(GracePeriod);
            minumumPaymentAmount = Amount;
        }

        public override void PerformTansaction(TransactionProcessor Processor, DateTime Date)
        {
            // Held payments go first, so one whose due date is today is processed before any newly
            // reached payment.
            while(lateDueDates.Count>0 && lateDueDates.Peek()<=Date) { // Drain our queues
                DateTime dd = lateDueDates.Dequeue();
                Payment p = latePayments.Dequeue();
                ProcessPayment(Processor, p, dd);
            }
            while (LatedPayments.Count > 0 && LatedPayments.Peek().PaymentDate <= Date) // Drain our queues
            {
                nextLateFee=DateTime.MaxValue;
                Payment p = LatedPayments.Dequeue();
                DateTime lfd = DateTime.MaxValue;
                bool isLate = false;
                if (hasDueDates) { // If we don't have due dates we skip performing late calculations
                    if (p.PaymentType == PaymentTypes.Normal || p.PaymentType == PaymentTypes.InterestOnly) // Only do this for non-adjustment type payments
                    {
                        double leniencyAmount = 0;
                        if (Processor.Portfolio.PortfolioSettings.LenientLateFees)
                        {
                            var setting = Processor.Loan.rpMod.GetCurrentSetting();
                            if (setting != null && setting.PaymentMode == Records.PaymentMode.Normal) {
                                // Example: PaymentAmount 400 and FixedAdditional 0 give 100;
                                // without lenient fees the balance due must be zero or less for a
                                // payment to be judged late.
                                leniencyAmount = (setting.PaymentAmount + setting.FixedAdditional) / 4.0;
                            }
                        }
                        if (Processor.AmountDue.Balance <= leniencyAmount && Processor.Loan.DueDates.Any(pd => pd >= p.PaymentDate)                && p.Amount > Processor.AmountDue.Balance) {
                            // Which due date were we late to?
                            lfd = Processor.Loan.DueDates.First(pd => pd >= p.PaymentDate);
                            // Past the first due date, a payment is late only if it falls within
                            // one schedule interval before its due date. Example: due dates
                            // January 1 and February 1 give 31 days, so a payment 10 days before
                            // its due date is late.
                            if (lfd != Processor.Loan.DueDates.First()) {
                                double dayRange = 30;
                                if (Processor.Loan.rpMod.DueDates.Count>1) {
                                    dayRange = Processor.Loan.rpMod.DueDates[1].Subtract(Processor.Loan.rpMod.DueDates[0]).TotalDays;
                                }
                                isLate = lfd.Subtract(p.PaymentDate).TotalDays < dayRange;
                            }
                            else {
                                isLate = true;
                            }
                        }
                    }
                }
                // Late payments matched to a due date after the close date are processed on their
                // own date instead.
                if (isLate && lfd <= LoanClosedDate)
                {
                    latePayments.Enqueue(p);
                    lateDueDates.Enqueue(lfd);
                }
                else {
                    ProcessPayment(Processor, p, p.PaymentDate);
                }
            }
            // Runs only on an exact date match; NextDate offers this date only while LatedPayments
            // is non-empty.
            if (Date == nextLateFee) { // Do our once check.
                nextLateFee = DateTime.MaxValue;
                // Calculate leniency amount.
                double CumFeesAmt = 0;
                double AmountDue = Processor.AmountDue.Balance;
                // Example: minimum 400 and balance due 200 give 150, which is not below 100, so
                // upcoming payments are processed today until their amounts total at least 150; a
                // balance due of 100 gives 75 and the check ends.
                var DueAmount = Math.Min((minumumPaymentAmount * 0.75), AmountDue * 0.75);
                if (DueAmount < minumumPaymentAmount / 4.0) { return; }
                while (LatedPayments.Count>0 && CumFeesAmt < DueAmount)
                {
                    Payment p = LatedPayments.Dequeue();
                    ProcessPayment(Processor, p, Date);
                    CumFeesAmt += p.Amount;
                }
            }
        }
    }
}
