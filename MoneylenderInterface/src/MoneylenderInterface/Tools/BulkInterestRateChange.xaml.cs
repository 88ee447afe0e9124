/*
 * Dialog window code-behind that binds CMDRunTextBox's text at construction; its save handler
 * settles nothing and only closes a modally shown dialog with DialogResult true.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Tools
{
    /// <summary>
    /// Interaction logic for BulkInterestRateChange.xaml
    /// </summary>
    public partial class BulkInterestRateChange : Window
    {
        public BulkInterestRateChange()
        {
            InitializeComponent();
            Common.BindRunOutputText(CMDRunTextBox, TextBox.TextProperty, false);
        }

        private void Btn_SaveAndClose(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
