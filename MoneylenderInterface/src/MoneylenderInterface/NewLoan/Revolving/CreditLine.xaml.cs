using System.Windows.Controls;

namespace MoneylenderInterface.NewLoan.Revolving
{
    /// <summary>
    /// Line of Credit page of the new-loan wizards; its fields bind to the wizard's view model.
    /// </summary>
    public partial class CreditLine : Page
    {
        public CreditLine()
        {
            InitializeComponent();
        }
    }
}
