using System.Windows;

namespace MoneylenderInterface.NewLoan.Custom
{
    /// <summary>
    /// Edits a custom loan type (a NewLoanTemplate): its name, whether the New Loan menu offers it,
    /// the wizard it runs and the defaults that wizard starts from. OK closes with ShowDialog
    /// returning true.
    /// </summary>
    public partial class CustomLoanTemplate : Window
    {
        public CustomLoanTemplate()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
