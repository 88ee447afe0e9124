/*
 * Code-behind for a WPF page that loads its XAML and then passes three named TextBlocks to
 * Common.SetupTextDisplay with true.
 */
namespace MoneylenderInterface.PayoffClosing
{
    /// <summary>
    /// Interaction logic for ClosingEscrowSurplus.xaml
    /// </summary>
    public partial class ClosingEscrowSurplus : System.Windows.Controls.Page
    {
        public ClosingEscrowSurplus()
        {
            InitializeComponent();
            // TextBlock.TextProperty is passed here because these elements are TextBlocks, not the
            // Runs used on the other pages.
            Common.SetupTextDisplay(escrowSurplusText1, System.Windows.Controls.TextBlock.TextProperty, true);
            Common.SetupTextDisplay(escrowSurplusText2, System.Windows.Controls.TextBlock.TextProperty, true);
            Common.SetupTextDisplay(escrowSurplusText3, System.Windows.Controls.TextBlock.TextProperty, true);
        }
    }
}
