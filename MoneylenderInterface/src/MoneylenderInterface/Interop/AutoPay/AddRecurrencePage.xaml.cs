using System.Windows.Controls;

namespace MoneylenderInterface.Interop.AutoPay
{
    /// <summary>
    /// AutoPay page: payments that recur on a schedule.
    /// </summary>
    public partial class AddRecurrencePage : Page
    {
        public AddRecurrencePage()
        {
            InitializeComponent();
        }
    }
}
