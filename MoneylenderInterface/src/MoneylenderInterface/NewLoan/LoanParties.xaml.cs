using System.Windows.Controls;

namespace MoneylenderInterface.NewLoan
{
    /// <summary>
    /// Borrower and Lender page of the new-loan wizards; its fields bind to the wizard's view model.
    /// </summary>
    public partial class LoanParties : Page
    {
        public LoanParties()
        {
            InitializeComponent();
        }
    }
}
