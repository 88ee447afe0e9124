using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3.Records;
using Evlatia;

namespace MoneylenderEntities3
{
    public class AmortizedLoan : KSTZFVDBFKRCGGBRGXLD
    {

        private bool hasDueDates;

        private double holdingRatio;

        private Queue<DateTime> heldDates = new Queue<DateTime>();

        private Queue<Payment> heldPayments = new Queue<Payment>();

        private DateTime closedDate = DateTime.MaxValue;

        public AmortizedLoan(bool option)
        : base(option)
        {
        }

        public override void Initialize(GGLVLXTZVKQPPWPMKPVM context, IPortfolioAccess portfolio, Loan loan)
        {
            base.Initialize(context, portfolio, loan);
            if (loan.Closed != 0)
            {
                closedDate = loan.ClosedDate;
            }
            hasDueDates = context.FTBMHFNTMTJRMGZVTLDN.HasDueDates && context.FTBMHFNTMTJRMGZVTLDN.DueDates.Count > 0;
            if (loan.PaymentHoldingOverride)
            {
                // The override ratio is a percentage, so 25 gives 0.25.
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
                return HSSWBJJCTDFDKKPFHHXR;
            }
        }

        public override void PerformTansaction(GGLVLXTZVKQPPWPMKPVM context, DateTime date)
        {
            // Held payments are released first, each on its due date, so they post before later
            // payments reach the same date.
            while (heldDates.Count > 0 && heldDates.Peek() <= date)
            {
                DateTime heldDate = heldDates.Dequeue();
                Payment payment = heldPayments.Dequeue();
                VCWPRBZRTZDLZMXPTBFD(context, payment, heldDate);
            }

            while (QNFPPXGGXFSFPFTJZZXZ < RMWNPKQVCTWTXRZWFFGQ.Count && RMWNPKQVCTWTXRZWFFGQ [ QNFPPXGGXFSFPFTJZZXZ ].PaymentDate <= date)
            {
                Payment current = RMWNPKQVCTWTXRZWFFGQ [ QNFPPXGGXFSFPFTJZZXZ ];

                // Returned payments are never held and post on the current transaction date.
                if (current.Returned)
                {
                    VCWPRBZRTZDLZMXPTBFD(context, current, date);
                    QNFPPXGGXFSFPFTJZZXZ++;
                    continue;
                }

                bool hold = false;
                DateTime next = DateTime.MaxValue;

                if (hasDueDates && (current.PaymentType == PaymentTypes.Regular || current.PaymentType == PaymentTypes.InterestOnly))
                {
                    double v = 0;
                    var setting = context.FTBMHFNTMTJRMGZVTLDN.rpMod.HPFZMJKPFQNKMBPNSGSG(date);
                    if (setting == null)
                        setting = context.FTBMHFNTMTJRMGZVTLDN.rpMod.FMSZQGPMBVZNWPFWBJFJ();

                    if (setting.PaymentMode == PaymentMode.FixedAmount)
                    {
                        // Example: payment 400 plus fixed additional 100 at ratio 0.25 gives a
                        // threshold of 125.
                        v = (setting.PaymentAmount + setting.FixedAdditional) * holdingRatio;
                    }

                    // Hold only when the balance is at or below the holding threshold, a due date
                    // on or after the payment exists, and the payment would overpay the balance.
                    // With a zero ratio or a non-debit-billing mode the threshold is 0, so only a
                    // zero or negative balance can hold.
                    if (context.DTNRXFKJDNKTZGTQKHKK.Balance <= v && context.FTBMHFNTMTJRMGZVTLDN.DueDates.Any(u => u >= current.PaymentDate) && current.Amount > context.DTNRXFKJDNKTZGTQKHKK.Balance)
                    {
                        next = context.FTBMHFNTMTJRMGZVTLDN.DueDates.First(d => d >= current.PaymentDate);

                        // The first due date always holds; later ones hold only if the payment is
                        // less than one period early.
                        if (next != context.FTBMHFNTMTJRMGZVTLDN.DueDates.First())
                        {
                            // Without two schedule dates the period defaults to 30 days; otherwise
                            // it is the gap between the first two.
                            double num = 30;
                            if (context.FTBMHFNTMTJRMGZVTLDN.rpMod.NCHFJSSFJZMXRBPSJKFF.Count > 1)
                                num = context.FTBMHFNTMTJRMGZVTLDN.rpMod.NCHFJSSFJZMXRBPSJKFF [ 1 ].Subtract(context.FTBMHFNTMTJRMGZVTLDN.rpMod.NCHFJSSFJZMXRBPSJKFF [ 0 ]).TotalDays;
                            hold = (next.Subtract(current.PaymentDate).TotalDays < num);
                        }
                        else
                        {
                            hold = true;
                        }
                    }
                }

                // A held payment is applied on its due date only if that date is not after the
                // loan's close date; otherwise it posts on its own payment date.
                if (hold && next <= closedDate)
                {
                    heldPayments.Enqueue(current);
                    heldDates.Enqueue(next);
                }
                else
                {
                    VCWPRBZRTZDLZMXPTBFD(context, current, current.PaymentDate);
                }

                QNFPPXGGXFSFPFTJZZXZ++;
            }

            var nxt = DateTime.MaxValue;
            if (heldDates.Count > 0)
                nxt = heldDates.Peek();

            // The next date is the earlier of the next unprocessed payment and the oldest held due
            // date.
            if (QNFPPXGGXFSFPFTJZZXZ == RMWNPKQVCTWTXRZWFFGQ.Count)
            {
                HSSWBJJCTDFDKKPFHHXR = Evlatia.Common.VBZTVVXNHHMWXJCLDKKD(DateTime.MaxValue, nxt);
            }
            else
            {
                HSSWBJJCTDFDKKPFHHXR = Evlatia.Common.VBZTVVXNHHMWXJCLDKKD(RMWNPKQVCTWTXRZWFFGQ [ QNFPPXGGXFSFPFTJZZXZ ].PaymentDate, nxt);
            }

        }


        public override void QuotePayoff(GGLVLXTZVKQPPWPMKPVM context, DateTime quoteDate, DateTime cutoffDate, RCSFWSBBRVKJTSXRSFVV quote)
        {
            base.QuotePayoff(context, quoteDate, cutoffDate, quote);
            // Every non-escrow payment dated after the cutoff counts as suspended, whether or not
            // it was held.
            foreach (Payment payment in RMWNPKQVCTWTXRZWFFGQ.Where(p => p.PaymentDate > cutoffDate && !(p.PaymentType == PaymentTypes.EscrowOnly)))
            {
                quote.SuspendedPayments += payment.Amount;
            }

        }
    }
}
