using System.Linq;
using MoneylenderInterface.Controls;

namespace Moneylender3.Admin
{
    /// <summary>
    /// One row of the loan list (DataModel): the loan's list values (PortfolioLoan), whether it is
    /// selected, and the control that draws it.
    /// </summary>
    public class Loan
    {
        private LoanListItem control;

        public Loan(PortfolioLoan summary)
        {
            Summary = summary;
        }

        public PortfolioLoan Summary { get; private set; }

        public System.Guid LoanID => Summary.LoanID;

        public bool IsSelected { get; set; }

        public LoanListItem Control => control ?? (control = new LoanListItem(this));

        /// <summary>
        /// True when every search term is part of one of the values the row shows (in any case);
        /// no terms match every row.
        /// </summary>
        public bool MatchesFilter(string[] terms)
        {
            if (terms == null || terms.Length == 0)
                return true;
            var values = Summary.DisplayValues.Where(v => v != null).Select(v => v.ToLowerInvariant()).ToArray();
            return terms.All(term => values.Any(v => v.Contains(term)));
        }

        public void RefreshFromBase(PortfolioLoan summary)
        {
            Summary = summary;
            control?.Render();
        }
    }
}
