/*
 * Code-behind for the payment dialog window; it binds the memo text box through
 * Common.bindFromViewModel, and OK and Cancel close the dialog with a true or false result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MoneylenderInterface.LoanRecords
{
    /// <summary>
    /// Interaction logic for PaymentDialog.xaml
    /// </summary>
    public partial class PaymentDialog : Window
    {
        public PaymentDialog()
        {
            this.InitializeComponent();
            Common.bindFromViewModel(txtMemo, TextBox.TextProperty, false);

        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and returns this
            // value to the caller.
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btnAdd_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void btnSubtract_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
