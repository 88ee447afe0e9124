using System.Windows.Controls;

namespace MoneylenderInterface.NewLoan.Amortized
{
    /// <summary>
    /// Regular Payment page of the new-loan wizards; its fields bind to the wizard's view model.
    /// </summary>
    public partial class RegularPayment : Page
    {
        public RegularPayment()
        {
            InitializeComponent();
        }
    }
}
