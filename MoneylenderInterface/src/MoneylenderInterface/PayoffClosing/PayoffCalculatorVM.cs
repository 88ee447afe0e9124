using System;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.PayoffClosing
{
    /// <summary>
    /// The payoff calculator: what it takes to pay one loan off on a chosen date, as the loan
    /// calculator quotes it (the balances on that date, the interest accrued since it was last
    /// charged, fees, a negative escrow balance, ...), and what the user wants done with the quote.
    /// </summary>
    public class PayoffCalculatorVM : ViewModelBase
    {
        /// <summary>
        /// What the caller does once the calculator closes: nothing, print the quote, or record the
        /// payoff payment.
        /// </summary>
        public enum Actions
        {
            None,
            SendQuote,
            Payoff
        }

        private readonly IPortfolioAccess data;
        private readonly Loan loan;
        private DateTime targetPayoffDate;
        private PayoffQuote payoffQuote;

        public PayoffCalculatorVM(IPortfolioAccess data, Loan loan)
        {
            this.data = data;
            this.loan = loan;
            var details = new LoanData(data, loan);
            LoanNumber = loan.AccountNumber;
            LenderName = details.ServicingLender?.Company;
            CustomerName = details.ServicingBorrower?.FormattedName;
            BorrowerNames = string.Join(", ", details.Borrowers.Select(bb => bb.FormattedName));
            targetPayoffDate = DateTime.Today;
            RecalculatePayoff();
        }

        public Actions FollowUpAction { get; set; }

        public string LoanNumber { get; }

        public string LenderName { get; }

        public string CustomerName { get; }

        public string BorrowerNames { get; }

        /// <summary>
        /// A quote made by a copy that is not licensed says so.
        /// </summary>
        public string LicenseNotice => Common.IsLicensed ? "" : "Moneylender demo: not licensed";

        /// <summary>
        /// The day the loan is to be paid off; the quote follows it.
        /// </summary>
        public DateTime TargetPayoffDate
        {
            get { return targetPayoffDate; }
            set
            {
                if (SetProperty(() => TargetPayoffDate, ref targetPayoffDate, value))
                    RecalculatePayoff();
            }
        }

        public PayoffQuote PayoffQuote
        {
            get { return payoffQuote; }
            private set { SetProperty(() => PayoffQuote, ref payoffQuote, value); }
        }

        /// <summary>
        /// Quotes the payoff on the target date again; the portfolio's setting decides whether the
        /// closing day itself bears interest.
        /// </summary>
        public void RecalculatePayoff()
        {
            PayoffQuote = CalculatorManager.GetCalculator(data, loan).GetPayoffQuote(TargetPayoffDate, data.PortfolioSettings.DefaultInterestOnDayOfClosing, false);
        }
    }
}
