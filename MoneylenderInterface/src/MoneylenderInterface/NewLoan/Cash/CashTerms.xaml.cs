using System.Windows.Controls;

namespace MoneylenderInterface.NewLoan.Cash
{
    /// <summary>
    /// Loan Terms page of the new-loan wizards; its fields bind to the wizard's view model.
    /// </summary>
    public partial class CashTerms : Page
    {
        public CashTerms()
        {
            InitializeComponent();
        }
    }
}
