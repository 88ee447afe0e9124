/*
 * Portfolio settings window, shown as a modal dialog. The constructor builds the XAML-defined
 * controls and then registers each input text box with a Common overlay helper. The two button
 * handlers report the user's choice through DialogResult, which the caller reads once the dialog
 * closes.
 */
using System.Windows;

namespace MoneylenderInterface.Portfolio
{
    public partial class PortfolioSettingsDialog : Window
    {
        public PortfolioSettingsDialog()
        {
            // Must run before the overlay calls, because it creates the named text box fields from
            // the XAML; calling the helpers earlier would pass them null controls.
            InitializeComponent();
            Common.StandardOverlayTextBox(option1TextBox2, System.Windows.Controls.TextBox.TextProperty, false);
            Common.StandardOverlayTextBox(option2TextBox, System.Windows.Controls.TextBox.TextProperty, false);
            // Only the three amount boxes use the dollars variant; every other box uses the
            // standard one, all bound through TextBox.TextProperty with the same false flag.
            Common.DollarsOverlayTextBox(option1AmountTextBox, System.Windows.Controls.TextBox.TextProperty, false);
            Common.StandardOverlayTextBox(option3TextBox1, System.Windows.Controls.TextBox.TextProperty, false);
            Common.StandardOverlayTextBox(option3TextBox2, System.Windows.Controls.TextBox.TextProperty, false);
            Common.StandardOverlayTextBox(option3TextBox3, System.Windows.Controls.TextBox.TextProperty, false);
            Common.StandardOverlayTextBox(option4TextBox1, System.Windows.Controls.TextBox.TextProperty, false);
            Common.StandardOverlayTextBox(option5TextBox4, System.Windows.Controls.TextBox.TextProperty, false);
            Common.StandardOverlayTextBox(option5TextBox2, System.Windows.Controls.TextBox.TextProperty, false);
            Common.StandardOverlayTextBox(option5TextBox3, System.Windows.Controls.TextBox.TextProperty, false);
            Common.StandardOverlayTextBox(generalTextBox1, System.Windows.Controls.TextBox.TextProperty, false);
            Common.StandardOverlayTextBox(generalTextBox2, System.Windows.Controls.TextBox.TextProperty, false);
            Common.DollarsOverlayTextBox(generalAmountTextBox, System.Windows.Controls.TextBox.TextProperty, false);
            Common.StandardOverlayTextBox(option1TextBox1, System.Windows.Controls.TextBox.TextProperty, false);
            Common.StandardOverlayTextBox(option4TextBox2, System.Windows.Controls.TextBox.TextProperty, false);
            Common.StandardOverlayTextBox(option5TextBox1, System.Windows.Controls.TextBox.TextProperty, false);
            Common.DollarsOverlayTextBox(option4AmountTextBox, System.Windows.Controls.TextBox.TextProperty, false);
        }
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog with ShowDialog returning false.
            DialogResult = false;
        }
    }
}
