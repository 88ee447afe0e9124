using System.Windows.Controls;

namespace MoneylenderInterface.NewLoan.Amortized
{
    /// <summary>
    /// Payment Schedule page of the new-loan wizards; its fields bind to the wizard's view model.
    /// </summary>
    public partial class PaymentSchedule : Page
    {
        public PaymentSchedule()
        {
            InitializeComponent();
        }
    }
}
