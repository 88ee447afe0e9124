namespace MoneylenderInterface.PayoffClosing
{
    /// <summary>
    /// Interaction logic for ClosingDate.xaml
    /// </summary>
    public partial class ClosingDate : System.Windows.Controls.Page
    {
        public ClosingDate()
        {
            // Only loads the XAML, because the page declares no named elements that need setup.
            InitializeComponent();
        }
    }
}
