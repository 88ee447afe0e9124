using System.Windows;

namespace MoneylenderInterface.Views.Loan
{
    /// <summary>
    /// This dialog shows all the details of a Loan for the purpose of calculating the Payoff
    /// amount. The Payoff amount is the total needed to pay off the Loan early.
    /// </summary>
    public partial class PayoffCalculator
    {
        /// <summary>
        /// Simple constructor.
        /// </summary>
        public PayoffCalculator()
        {
            // Only loads the XAML; the payoff figures are supplied by the DataContext, not
            // computed here.
            InitializeComponent();
        }
    }
}
