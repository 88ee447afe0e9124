using System.Windows;

namespace MoneylenderInterface.Views.Loan
{
    /// <summary>
    /// This is the dialog that controls the Probation and Penalty rates.
    /// </summary>
    public partial class ManageRatesDialog
    {
        /// <summary>
        /// Only loads the XAML; the rate fields come from whatever DataContext the caller sets.
        /// </summary>
        public ManageRatesDialog()
        {
            InitializeComponent();
        }
    }
}
