/*
 * A dialog for entering a rate. The constructor passes RateTextBox and its Text property to
 * Common.PrepareInput. The OK and Cancel buttons close the dialog with a true or false
 * DialogResult.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.VariableInterest
{
	public partial class EditRate : Window
	{
        public EditRate()
        {
            this.InitializeComponent();
            Common.PrepareInput(this.RateTextBox, TextBox.TextProperty, false);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
