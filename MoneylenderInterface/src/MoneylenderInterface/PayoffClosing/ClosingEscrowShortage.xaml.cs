/*
 * Code-behind for a WPF page that loads its XAML and then gives its two named runs the shared
 * text-display setup.
 */
namespace MoneylenderInterface.PayoffClosing
{
    /// <summary>
    /// Interaction logic for ClosingEscrowShortage.xaml
    /// </summary>
    public partial class ClosingEscrowShortage : System.Windows.Controls.Page
    {
        public ClosingEscrowShortage()
        {
            // Runs first so that shortageRun1 and shortageRun2 are assigned before they are used.
            InitializeComponent();

            Common.SetupTextDisplay(shortageRun1, System.Windows.Documents.Run.TextProperty, true);
            Common.SetupTextDisplay(shortageRun2, System.Windows.Documents.Run.TextProperty, true);
        }
    }
}
