using System.Windows;

namespace MoneylenderInterface.NewLoan.Custom
{
    /// <summary>
    /// The portfolio's custom loan types (NewLoanTemplatesViewModel): add, edit, delete, and show
    /// or hide each on the New Loan menu.
    /// </summary>
    public partial class CustomLoanTemplates : Window
    {
        public CustomLoanTemplates()
        {
            InitializeComponent();
        }
    }
}
