using System.Windows.Controls;

namespace MoneylenderInterface.Interop.AutoPay
{
    /// <summary>
    /// AutoPay page: a loan not yet enrolled, with the identifier the borrower will see.
    /// </summary>
    public partial class ReadyToEnroll : Page
    {
        public ReadyToEnroll()
        {
            InitializeComponent();
        }
    }
}
