namespace MoneylenderInterface.Tools
{
    /// <summary>
    /// Interaction logic for DeletePaymentsBetweenDates.xaml
    /// </summary>
    public partial class DeletePaymentsBetweenDates : System.Windows.Window
    {
        /// <summary>
        /// The window has no event handlers here, so it closes only through the title bar, and
        /// ShowDialog then returns false.
        /// </summary>
        public DeletePaymentsBetweenDates()
        {
            InitializeComponent();
        }
    }
}
