/*
 * Code-behind for a WPF page that loads its XAML and then passes its two named text runs to
 * Common.SetupTextDisplay, with the Run text property and true.
 */
namespace MoneylenderInterface.PayoffClosing
{
    /// <summary>
    /// Interaction logic for ClosingComplete.xaml
    /// </summary>
    public partial class ClosingComplete : System.Windows.Controls.Page
    {
        public ClosingComplete()
        {
            InitializeComponent();

            Common.SetupTextDisplay(completeRun1, System.Windows.Documents.Run.TextProperty, true);
            Common.SetupTextDisplay(completeRun2, System.Windows.Documents.Run.TextProperty, true);
        }
    }
}
