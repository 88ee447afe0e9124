using System.Windows;

namespace MoneylenderInterface.Views.Loan
{
    public partial class SplitPayments : Window
    {
        public SplitPayments()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
