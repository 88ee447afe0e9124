using System.Windows;

namespace MoneylenderInterface.Views.Loan
{
    public partial class InterestDialog : Window
    {
        public InterestDialog()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
