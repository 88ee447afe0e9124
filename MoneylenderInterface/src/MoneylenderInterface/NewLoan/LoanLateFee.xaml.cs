using System.Windows.Controls;

namespace MoneylenderInterface.NewLoan
{
    /// <summary>
    /// Late Fees page of the new-loan wizards; its fields bind to the wizard's view model.
    /// </summary>
    public partial class LoanLateFee : Page
    {
        public LoanLateFee()
        {
            InitializeComponent();
        }
    }
}
