/*
 * Code-behind for the bulk engine dialog, whose two button handlers close it by setting
 * DialogResult: true to modify and false to cancel. The caller of ShowDialog reads that result.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Tools
{
    /// <summary>
    /// Interaction logic for BulkLoanEngine.xaml
    /// </summary>
    public partial class BulkLoanEngine : Window
    {
        public BulkLoanEngine()
        {
            InitializeComponent();
        }

        private void ModifyEngine(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelModification(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
