using System.Windows.Controls;

namespace MoneylenderInterface.NewLoan.Informal
{
    /// <summary>
    /// Informal Loan page of the new-loan wizards; its fields bind to the wizard's view model.
    /// </summary>
    public partial class InformalTerms : Page
    {
        public InformalTerms()
        {
            InitializeComponent();
        }
    }
}
