using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace MoneylenderInterface.Controls
{
    /// <summary>
    /// The loan details panel of the main window; its data context is the selected loan's
    /// LoanDetailsPanelVM.
    /// </summary>
    public partial class LoanDetailsView : UserControl
    {
        public LoanDetailsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The payments chosen in the history (its late and missed lines can't be chosen) are the
        /// ones Delete removes together.
        /// </summary>
        private void Payments_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = DataContext as LoanDetailsPanelVM;
            if (vm != null)
                vm.SelectedPayments = ((ListView)sender).SelectedItems.Cast<LineItem>().Where(item => item.Payment != null).Select(item => item.Payment).ToList();
        }

        /// <summary>
        /// A double-clicked attachment opens in the program the system gives its type.
        /// </summary>
        private void Attachment_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            (DataContext as LoanDetailsPanelVM)?.OpenSelectedAttachment();
        }
    }
}
