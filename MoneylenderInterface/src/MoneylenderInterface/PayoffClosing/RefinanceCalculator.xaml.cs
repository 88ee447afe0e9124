/*
 * Dialog window that wires its input and result fields through Common helpers, runs the refinance
 * on its view model when OK is clicked and reports the outcome to the caller through DialogResult.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.PayoffClosing
{
    /// <summary>
    /// Interaction logic for RefinanceCalculator.xaml
    /// </summary>
    public partial class RefinanceCalculator : Window
    {
        public RefinanceCalculator() {
            InitializeComponent();

            Common.Bind(PayoffAmountBox, TextBox.TextProperty, false);
            Common.Bind(NewRateBox, TextBox.TextProperty, false);

            Common.Bind(TermBox, TextBox.TextProperty, false);
            Common.Bind(NewPaymentText, TextBlock.TextProperty, true);
            Common.Bind(TotalInterestText, TextBlock.TextProperty, true);

            Common.LockText(NewLoanAmountBox, TextBox.TextProperty, false);
        }

        /// <summary>
        /// DataContext must be a RefinanceCalculatorVM; otherwise the cast gives null and the call
        /// throws.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e) {
            (DataContext as RefinanceCalculatorVM).Refinance();
            // Set only after Refinance returns, so true means the refinance ran.
            DialogResult = true;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e) {
            // Closes without calling Refinance.
            DialogResult = false;
        }
    }
}
