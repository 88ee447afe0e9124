/*
 * Modal dialog for an escrow disbursement with no checks of its own. Post closes it with a true
 * result and Close with false, and the caller acts on whatever the bound data holds.
 */
using MoneylenderEntities3.Records;
using System.Windows;

namespace MoneylenderInterface.Escrow
{
    public partial class EscrowDisbursementDialog : Window
    {
        #region Constructor
        public EscrowDisbursementDialog()
        {
            InitializeComponent();

            this.tbAmount.setDefaultFlag(System.Windows.Controls.TextBox.TextProperty, false);
        }
        #endregion

        #region Event Handlers
        void btnPost_Click(object sender, RoutedEventArgs e)
        {
            // close window
            this.DialogResult = true;
        }

        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        #endregion
    }
}
