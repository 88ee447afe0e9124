using System.Windows.Controls;

namespace MoneylenderInterface.Interop.AutoPay
{
    /// <summary>
    /// AutoPay page: a message from the AutoPay server or about the connection to it.
    /// </summary>
    public partial class TemporaryMessage : Page
    {
        public TemporaryMessage()
        {
            InitializeComponent();
        }
    }
}
