/*
 * Code-behind for a WPF page that loads its XAML and then passes six named text runs to
 * Common.SetupTextDisplay, each with the Run text property and true.
 */
namespace MoneylenderInterface.PayoffClosing
{
    /// <summary>
    /// Interaction logic for ClosingBalanceSurplus.xaml
    /// </summary>
    public partial class ClosingBalanceSurplus : System.Windows.Controls.Page
    {
        public ClosingBalanceSurplus()
        {
            // Must come before the setup calls, because the named run fields are only assigned
            // while the XAML loads.
            InitializeComponent();

            Common.SetupTextDisplay(surplusRun1, System.Windows.Documents.Run.TextProperty, true);
            Common.SetupTextDisplay(surplusRun2, System.Windows.Documents.Run.TextProperty, true);
            Common.SetupTextDisplay(surplusRun4, System.Windows.Documents.Run.TextProperty, true);
            Common.SetupTextDisplay(surplusRun5, System.Windows.Documents.Run.TextProperty, true);
            Common.SetupTextDisplay(surplusRun6, System.Windows.Documents.Run.TextProperty, true);
            Common.SetupTextDisplay(surplusRun3, System.Windows.Documents.Run.TextProperty, true);
        }
    }
}
