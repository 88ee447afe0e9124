using System.Windows;

namespace MoneylenderInterface.Views.Loan
{
    public partial class SpecialDialog : Window
    {
        public SpecialDialog()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
