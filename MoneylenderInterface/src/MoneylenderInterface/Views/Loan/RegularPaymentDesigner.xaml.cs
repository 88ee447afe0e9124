using System.Windows;

namespace MoneylenderInterface.Views.Loan
{
    /// <summary>
    /// Shows the designer of a loan's unbroken regular payments (RegularPaymentDesignerVM).
    /// </summary>
    public partial class RegularPaymentDesigner : Window
    {
        public RegularPaymentDesigner()
        {
            InitializeComponent();
        }
    }
}
