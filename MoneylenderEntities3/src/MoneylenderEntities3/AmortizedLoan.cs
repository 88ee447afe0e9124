/*
 * Posts a loan's payment records in date order, but can defer a regular or interest-only payment
 * that arrives while little is due so that it posts on the next due date. Initialize records the
 * closing date, whether the engine has due dates, and the holding ratio. PerformTansaction first
 * posts held payments whose date has come, then walks the unposted records up to the given date,
 * and finally sets NextEventDate from the next record and the front held date. QuotePayoff adds
 * records after the cutoff to the quote's suspended payments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3.Records;
using Evlatia;

namespace MoneylenderEntities3
{
    public class AmortizedLoan : PaymentPostingModule
    {

        private bool hasDueDates;

        private double holdingRatio;

        /// <summary>
        /// heldDates and heldPayments form parallel queues: each enqueue and dequeue touches both,
        /// so the front date always belongs to the front payment.
        /// </summary>
        private Queue<DateTime> heldDates = new Queue<DateTime>();

        private Queue<Payment> heldPayments = new Queue<Payment>();

        /// <summary>
        /// Stays at MaxValue while the loan is open, so the closing-date test never blocks a hold.
        /// </summary>
        private DateTime closedDate = DateTime.MaxValue;

        public AmortizedLoan(bool option)
        : base(option)
        {
        }

        public override void Initialize(LoanCalculatorContext context, IPortfolioAccess portfolio, Loan loan)
        {
            base.Initialize(context, portfolio, loan);
            if (loan.Closed != 0)
            {
                closedDate = loan.ClosedDate;
            }
            hasDueDates = context.CurrentEngine.HasDueDates && context.CurrentEngine.DueDates.Count > 0;
            if (loan.PaymentHoldingOverride)
            {
                // The override is a percentage; for example, 40 gives a ratio of 0.4.
                holdingRatio = (double)loan.PaymentHoldingOverrideRatio / 100.0;
            }
            else if (portfolio.PortfolioSettings.LenientLateFees)
            {
                holdingRatio = 0.25;
            }
            else
            {
                holdingRatio = 0.0;
            }

        }

        public override DateTime NextDate
        {
            get
            {
                return NextEventDate;
            }
        }

        public override void PerformTansaction(LoanCalculatorContext context, DateTime date)
        {
            // Held payments are posted at their held due date, not at the date passed in.
            while (heldDates.Count > 0 && heldDates.Peek() <= date)
            {
                DateTime heldDate = heldDates.Dequeue();
                Payment payment = heldPayments.Dequeue();
                ApplyPaymentRecord(context, payment, heldDate);
            }

            while (NextPaymentPosition < PaymentRecords.Count && PaymentRecords [ NextPaymentPosition ].PaymentDate <= date)
            {
                Payment current = PaymentRecords [ NextPaymentPosition ];

                // A returned payment is never held and posts at the transaction date rather than
                // its own payment date.
                if (current.Returned)
                {
                    ApplyPaymentRecord(context, current, date);
                    NextPaymentPosition++;
                    continue;
                }

                bool hold = false;
                DateTime next = DateTime.MaxValue;

                if (hasDueDates && (current.PaymentType == PaymentTypes.Regular || current.PaymentType == PaymentTypes.InterestOnly))
                {
                    double v = 0;
                    var setting = context.CurrentEngine.rpMod.GetPaymentSettingFor(date);
                    if (setting == null)
                        setting = context.CurrentEngine.rpMod.GetInitialPaymentSetting();

                    // Only fixed-amount settings give a threshold; in any other mode v stays 0, so
                    // a hold needs a due balance of zero or less.
                    if (setting.PaymentMode == PaymentMode.FixedAmount)
                    {
                        // For example, an amount of 400, no additional amount and a ratio of 0.25
                        // give 100.
                        v = (setting.PaymentAmount + setting.FixedAdditional) * holdingRatio;
                    }

                    // With that threshold, a due balance of 80 and a payment of 300 qualify,
                    // provided some due date falls on or after the payment date.
                    if (context.DueAmountAccount.Balance <= v && context.CurrentEngine.DueDates.Any(u => u >= current.PaymentDate) && current.Amount > context.DueAmountAccount.Balance)
                    {
                        next = context.CurrentEngine.DueDates.First(d => d >= current.PaymentDate);

                        // A payment before the first due date is always held; a later one is held
                        // only if it comes less than one payment period before its due date.
                        if (next != context.CurrentEngine.DueDates.First())
                        {
                            // The period is the gap between the first two due dates, or 30 days
                            // when there is only one.
                            double num = 30;
                            if (context.CurrentEngine.rpMod.PaymentDueDates.Count > 1)
                                num = context.CurrentEngine.rpMod.PaymentDueDates [ 1 ].Subtract(context.CurrentEngine.rpMod.PaymentDueDates [ 0 ]).TotalDays;
                            hold = (next.Subtract(current.PaymentDate).TotalDays < num);
                        }
                        else
                        {
                            hold = true;
                        }
                    }
                }

                // A hold that would land after the closing date is dropped, and the payment posts
                // on its own date.
                if (hold && next <= closedDate)
                {
                    heldPayments.Enqueue(current);
                    heldDates.Enqueue(next);
                }
                else
                {
                    ApplyPaymentRecord(context, current, current.PaymentDate);
                }

                NextPaymentPosition++;
            }

            var nxt = DateTime.MaxValue;
            if (heldDates.Count > 0)
                nxt = heldDates.Peek();

            // MaxValue means nothing is left to process.
            if (NextPaymentPosition == PaymentRecords.Count)
            {
                NextEventDate = Evlatia.Common.EarlierOf(DateTime.MaxValue, nxt);
            }
            else
            {
                NextEventDate = Evlatia.Common.EarlierOf(PaymentRecords [ NextPaymentPosition ].PaymentDate, nxt);
            }

        }


        public override void QuotePayoff(LoanCalculatorContext context, DateTime quoteDate, DateTime cutoffDate, QuotedPayoff quote)
        {
            base.QuotePayoff(context, quoteDate, cutoffDate, quote);
            // Escrow-only payments are left out of the suspended total.
            foreach (Payment payment in PaymentRecords.Where(p => p.PaymentDate > cutoffDate && !(p.PaymentType == PaymentTypes.EscrowOnly)))
            {
                quote.SuspendedPayments += payment.Amount;
            }

        }
    }
}
