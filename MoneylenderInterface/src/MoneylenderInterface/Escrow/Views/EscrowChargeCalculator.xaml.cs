using System.Windows;

namespace MoneylenderInterface.Escrow.Views
{
    /// <summary>
    /// Shows the charge proposals of EscrowChargeCalculatorVM; each can be set on the loan or printed.
    /// </summary>
    public partial class EscrowChargeCalculator : Window
    {
        public EscrowChargeCalculator()
        {
            InitializeComponent();
        }
    }
}
