using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Evlatia.Scheduling;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Tools
{
    /// <summary>
    /// Generate Payments for one loan: a regular payment of the scheduled amount on each due date of
    /// its payment schedules after its last payment, up to a date (today to begin with). The window
    /// lists them; Save and Close writes them and recalculates the loan.
    /// </summary>
    public class AutoGeneratePaymentsVM : ViewModelBase
    {
        private readonly IPortfolioAccess data;
        private readonly LoanBundle bundle;
        private DateTime throughDate = DateTime.Today;
        private List<Payment> payments = new List<Payment>();
        private string output;

        public AutoGeneratePaymentsVM(IPortfolioAccess data, LoanBundle bundle)
        {
            this.data = data;
            this.bundle = bundle;
            Prepare();
        }

        /// <summary>
        /// Payments are generated for the due dates up to and including this date.
        /// </summary>
        public DateTime ThroughDate
        {
            get { return throughDate; }
            set
            {
                if (SetProperty(() => ThroughDate, ref throughDate, value))
                    Prepare();
            }
        }

        /// <summary>
        /// The payments that will be written, one a line.
        /// </summary>
        public string Output { get { return output; } set { SetProperty(() => Output, ref output, value); } }

        private void Prepare()
        {
            DateTime after = bundle.Payments.Any() ? bundle.Payments.Max(p => p.PaymentDate) : DateTime.MinValue;
            payments = new List<Payment>();
            foreach (LoanPaymentSetting schedule in bundle.RegularPayments)
            {
                foreach (DateTime due in ScheduleManager.GetOccurrences(schedule, ThroughDate).Where(d => d > after))
                {
                    payments.Add(new Payment
                    {
                        LoanID = bundle.Loan.LoanID,
                        PaymentDate = due,
                        DateApplied = due,
                        Amount = schedule.PaymentAmount + schedule.FixedAdditional,
                        PaymentType = PaymentTypes.Regular,
                        Description = "Generated payment"
                    });
                }
            }
            payments = payments.OrderBy(p => p.PaymentDate).ToList();

            var text = new StringBuilder();
            text.AppendLine(payments.Count + " payment" + (payments.Count == 1 ? "" : "s") + " due through " + ThroughDate.ToShortDateString() + " on loan " + bundle.Loan.AccountNumber + ":");
            foreach (Payment payment in payments)
                text.AppendLine(payment.PaymentDate.ToShortDateString() + "\t" + payment.Amount.ToString("N2"));
            Output = text.ToString();
        }

        /// <summary>
        /// Writes the listed payments and recalculates the loan from the first of them. A payment
        /// the portfolio refuses (the demo's limit) ends the writing with the reason shown.
        /// </summary>
        public void SettleChanges()
        {
            if (!payments.Any())
                return;
            try
            {
                foreach (Payment payment in payments)
                    data.Write(payment);
            }
            catch (InvalidOperationException ex)
            {
                Common.ReportError(ex.Message);
            }
            data.calculateLoan(bundle.Loan.LoanID, payments[0].PaymentDate);
        }
    }
}
