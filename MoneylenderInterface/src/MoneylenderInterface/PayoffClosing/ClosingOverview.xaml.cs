namespace MoneylenderInterface.PayoffClosing
{
    /// <summary>
    /// Interaction logic for ClosingOverview.xaml
    /// </summary>
    public partial class ClosingOverview : System.Windows.Controls.Page
    {
        public ClosingOverview()
        {
            // Only loads the XAML, because the page declares no named elements that need display
            // setup.
            InitializeComponent();
        }
    }
}
