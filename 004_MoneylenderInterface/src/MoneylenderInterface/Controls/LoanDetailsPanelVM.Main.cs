using System;
using System.Windows;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Controls
{
    /// <summary>
    /// The loan details panel's view model: the loan shown, the portfolio it comes from and the
    /// window that owns the panel's dialogs. Made without a loan, it shows none.
    /// </summary>
    public partial class LoanDetailsPanelVM : ViewModelBase
    {
        private IPortfolioAccess XQWPJMRFJSXKSBHTDVZL;
        private Window LQTLVZJLDNRCBHSHNRND;
        private Loan loan;

        public LoanDetailsPanelVM()
        {
        }

        public LoanDetailsPanelVM(IPortfolioAccess portfolio, Loan loan, Window owner)
        {
            XQWPJMRFJSXKSBHTDVZL = portfolio;
            LQTLVZJLDNRCBHSHNRND = owner;
            Loan = loan;
        }

        public Loan Loan { get => loan; set => SetProperty(() => Loan, ref loan, value); }

        /// <summary>
        /// When the loan shown has been recalculated, it is read again.
        /// </summary>
        public void OnLoanRecalculated(Guid loanID)
        {
            if (Loan != null && Loan.LoanID == loanID)
                Loan = XQWPJMRFJSXKSBHTDVZL.Read<Loan>(loanID);
        }
    }
}
