/*
 * Dialog code-behind that only calls InitializeComponent, so the window's content and layout come
 * from its XAML markup.
 */
#region

using System.Windows;

#endregion

namespace MoneylenderInterface.Views.OtherRecords
{
    /// <summary>
    ///     Interaction logic for AutoGenPaymentHistoryDialog.xaml
    /// </summary>
    public partial class AutoGenPaymentHistoryDialog : Window
    {
        public AutoGenPaymentHistoryDialog()
        {
            InitializeComponent();
        }
    }
}
