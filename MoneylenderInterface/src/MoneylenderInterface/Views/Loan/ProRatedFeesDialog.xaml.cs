using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Views.Loan
{
    /// <summary>
    /// This is a special dialog that is displayed when creating a collection payment or a batch
    /// and it asks the user how they wish the collected amount to be divided according to the
    /// pro-rated share for each Lender.
    ///
    /// Since this uses an external binding, all responses are done internally without any need
    /// for parent windows or the view model.
    /// </summary>
    public partial class ProRatedFeesDialog
    {
        #region Initialization
        /// <summary>
        /// Simple constructor.
        /// </summary>
        public ProRatedFeesDialog()
        {
            // Load our XAML and associated code file.
            InitializeComponent();
        }
        #endregion
    }
}
