using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Tools
{
    /// <summary>
    /// Bulk interest-rate change: the selected loans take a new rate from a date. The window lists
    /// each loan's rate on that date beside the new one; Save and Close applies the change.
    /// </summary>
    public class BulkInterestRateChangeVM : ViewModelBase
    {
        private readonly IPortfolioAccess portfolio;
        private readonly List<Guid> selectedLoans;
        private double newInterestRate;
        private DateTime interestChangeDate = DateTime.Today;
        private string output;

        public BulkInterestRateChangeVM(IPortfolioAccess portfolio, IEnumerable<Guid> selectedLoans)
        {
            this.portfolio = portfolio;
            this.selectedLoans = selectedLoans.ToList();
            ListRates();
        }

        public double NewInterestRate
        {
            get { return newInterestRate; }
            set { if (SetProperty(() => NewInterestRate, ref newInterestRate, value)) ListRates(); }
        }

        public DateTime InterestChangeDate
        {
            get { return interestChangeDate; }
            set { if (SetProperty(() => InterestChangeDate, ref interestChangeDate, value)) ListRates(); }
        }

        public string Output { get { return output; } set { SetProperty(() => Output, ref output, value); } }

        /// <summary>
        /// The interest setting in force on the date: the last one begun by then, else the first.
        /// </summary>
        private LoanInterestSetting RateOn(LoanData loan, DateTime date)
        {
            return loan.Rates.LastOrDefault(r => r.FirstInstance <= date) ?? loan.Rates.FirstOrDefault();
        }

        private void ListRates()
        {
            var text = new StringBuilder();
            text.AppendLine("Account\tRate on " + InterestChangeDate.ToShortDateString() + "\tNew Rate");
            foreach (Guid id in selectedLoans)
            {
                var loan = new LoanData(portfolio, id);
                LoanInterestSetting current = RateOn(loan, InterestChangeDate);
                text.AppendLine(loan.Loan.AccountNumber + "\t" + (current == null ? "no interest" : current.Rate.ToString("0.###")) + "\t" + NewInterestRate.ToString("0.###"));
            }
            Output = text.ToString();
        }

        /// <summary>
        /// Each loan's interest setting in force on the date begins the new rate there (a copy of
        /// it starting on the date, unless it starts that day), its later settings take the new
        /// rate too, and the loan is recalculated from the date. Loans without interest are left.
        /// </summary>
        public void ApplyChanges()
        {
            foreach (Guid id in selectedLoans)
            {
                var loan = new LoanData(portfolio, id);
                LoanInterestSetting current = RateOn(loan, InterestChangeDate);
                if (current == null)
                    continue;
                if (current.FirstInstance != InterestChangeDate)
                {
                    var change = new LoanInterestSetting();
                    Evlatia.Common.CopyProperties(current, change);
                    change.LoanInterestID = Guid.Empty;
                    change.FirstInstance = InterestChangeDate;
                    current = change;
                }
                foreach (LoanInterestSetting interest in loan.Rates.Where(r => r.FirstInstance > InterestChangeDate).Concat(new[] { current }))
                {
                    interest.Rate = NewInterestRate;
                    portfolio.Write(interest);
                }
                portfolio.calculateLoan(id, InterestChangeDate);
            }
        }
    }
}
