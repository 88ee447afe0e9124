using System.Windows.Controls;

namespace MoneylenderInterface.Interop.AutoPay
{
    /// <summary>
    /// AutoPay page: the borrower's contact data is incomplete.
    /// </summary>
    public partial class BorrowerNeedsAttention : Page
    {
        public BorrowerNeedsAttention()
        {
            InitializeComponent();
        }
    }
}
