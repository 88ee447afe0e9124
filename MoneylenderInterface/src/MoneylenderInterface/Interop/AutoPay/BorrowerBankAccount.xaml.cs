using System.Windows.Controls;

namespace MoneylenderInterface.Interop.AutoPay
{
    /// <summary>
    /// AutoPay page: a bank account entered for the borrower.
    /// </summary>
    public partial class BorrowerBankAccount : Page
    {
        public BorrowerBankAccount()
        {
            InitializeComponent();
        }
    }
}
