using System.Windows;

namespace MoneylenderInterface.Views.Loan
{
    public partial class RegularPaymentDialog : Window
    {
        public RegularPaymentDialog()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
