/*
 * Dialog window code-behind that binds CMDRunTextBox's text to run output when built, and on save
 * settles the view model's changes before closing.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Tools
{
    /// <summary>
    /// Interaction logic for AutoGeneratePayments.xaml
    /// </summary>
    public partial class AutoGeneratePayments : Window
    {
        public AutoGeneratePayments()
        {
            InitializeComponent();
            Common.BindRunOutput(CMDRunTextBox, TextBox.TextProperty, false);
        }

        private void Btn_SaveAndClose(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as AutoGeneratePaymentsVM;
            // When DataContext is not an AutoGeneratePaymentsVM, the cast yields null and settling
            // is skipped, but the dialog still closes as accepted.
            vm?.SettleChanges();

            DialogResult = true;
        }
    }
}
