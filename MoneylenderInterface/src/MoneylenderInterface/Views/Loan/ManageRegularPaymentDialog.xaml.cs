using System.Windows;

namespace MoneylenderInterface.Views.Loan
{
    /// <summary>
    /// This is the dialog that controls the ACH Regular Payment amount.
    /// </summary>
    public partial class ManageRegularPaymentDialog
    {
        /// <summary>
        /// Only loads the XAML; the payment amount comes from the caller's DataContext.
        /// </summary>
        public ManageRegularPaymentDialog()
        {
            InitializeComponent();
        }
    }
}
