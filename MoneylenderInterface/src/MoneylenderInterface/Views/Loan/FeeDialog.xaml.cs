using System.Windows;

namespace MoneylenderInterface.Views.Loan
{
    public partial class FeeDialog : Window
    {
        public FeeDialog()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
