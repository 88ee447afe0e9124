using System.Windows;

namespace MoneylenderInterface.Views.Loan
{
    /// <summary>
    /// Edits a loan's own settings (NewLoanWizardVM).
    /// </summary>
    public partial class LoanDialog : Window
    {
        public LoanDialog()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
