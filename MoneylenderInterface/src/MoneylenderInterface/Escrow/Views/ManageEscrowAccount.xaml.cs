/*
 * Builds the escrow account window, then sets the default flag to true on the Text of three named
 * Runs after the XAML loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Escrow.Views
{
    public partial class ManageEscrowAccount : Window
    {
        #region Constructor
        public ManageEscrowAccount()
        {
            // This must come first, because the named Runs used below are null until it loads the
            // XAML.
            InitializeComponent();

            // enable some Run texts
            this.BorrowerName.setDefaultFlag(System.Windows.Documents.Run.TextProperty, true);
            this.PortfolioNumber.setDefaultFlag(System.Windows.Documents.Run.TextProperty, true);
            this.OtherNames.setDefaultFlag(System.Windows.Documents.Run.TextProperty, true);
        }
        #endregion
    }
}
