/*
 * Dialog that holds a SelectedLoans list of LoanComboItem. OK closes it with a true DialogResult
 * unless an ExportSelectedLoansVM data context reports unfilled fields, and Cancel closes it with
 * false.
 */
using MoneylenderInterface.CustomDataTypes;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Tools
{
    /// <summary>
    /// Interaction logic for ExportSelectedLoans.xaml
    /// </summary>
    public partial class ExportSelectedLoans : Window
    {
        public ExportSelectedLoans()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The loans to export, set before the view model is made.
        /// </summary>
        public System.Collections.Generic.List<LoanComboItem> SelectedLoans { get; set; } = new System.Collections.Generic.List<LoanComboItem>();

        private void OkayButton_Click(object sender, RoutedEventArgs e)
        {
            ExportSelectedLoansVM vm = DataContext as ExportSelectedLoansVM;
            // If the DataContext is not an ExportSelectedLoansVM, the check is skipped and OK
            // closes the dialog at once. If the fields are unfilled, the dialog stays open.
            if (vm != null && !vm.CheckFieldsFilled())
                return;
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
