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
        /// A double-clicked attachment opens in the program the system gives its type.
        /// </summary>
        private void Attachment_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            (DataContext as LoanDetailsPanelVM)?.OpenSelectedAttachment();
        }
    }
}
