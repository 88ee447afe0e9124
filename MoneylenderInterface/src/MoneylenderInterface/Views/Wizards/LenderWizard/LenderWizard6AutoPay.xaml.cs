/*
 * Page for the lender wizard's auto-pay step that rechecks the bank details on each text change.
 * The two account entries must match, and the two routing entries must match, have nine characters
 * and pass a checksum. The result then enables or disables Next and Finish.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Views.Wizards.LenderWizard
{
    /// <summary>
    /// Interaction logic for LenderWizard6AutoPay.xaml
    /// </summary>
    public partial class LenderWizard6AutoPay : Page
    {
        public LenderWizard6AutoPay()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Returns without changing anything unless the DataContext is a LenderWizardBase. A pair
        /// in which both boxes are empty is skipped and counts as valid.
        /// </summary>
        private void TextBox_TextChanged(object _sender, TextChangedEventArgs _e)
        {
            var vm = DataContext as LenderWizardBase;

            if (vm == null)
            {
                return;
            }

            bool isValid = true;

            //check that account #'s match
            if (!string.IsNullOrEmpty(repAcctTxtBxOne.Text) || !string.IsNullOrEmpty(repAcctTxtBxTwo.Text))
            {
                if (repAcctTxtBxOne.Text != repAcctTxtBxTwo.Text)
                {
                    isValid = false;
                }
            }
            //check that routing #'s match
            if (!string.IsNullOrEmpty(repRoutTxtBxOne.Text) || !string.IsNullOrEmpty(repRoutTxtBxTwo.Text))
            {
                // Testing only the first box's length is enough, because a mismatch fails on its
                // own.
                if (repRoutTxtBxOne.Text != repRoutTxtBxTwo.Text || repRoutTxtBxOne.Text.Length != 9)
                {
                    isValid = false;
                }
                //check that the routing number is valid
                if (isValid)
                {
                    // This is the ABA routing checksum: the digits take the weights 3, 7, 1 in
                    // turn, and the sum must be a multiple of ten, so digits 1, 2, 3 give
                    // 3+14+3=20. It is skipped if an earlier check already failed.
                    var weights = new int[] { 3, 7, 1 };
                    int runningTally = 0;
                    int weightIndex = 0;
                    foreach (var c in repRoutTxtBxOne.Text)
                    {
                        int parsedValue;
                        if (!int.TryParse(c.ToString(), out parsedValue))
                        {
                            isValid = false;
                            break;
                        }
                        runningTally += weights[weightIndex] * parsedValue;
                        if (++weightIndex == 3)
                        {
                            weightIndex = 0;
                        }
                    }
                    if (runningTally % 10 != 0)
                    {
                        isValid = false;
                    }
                }
            }

            vm.CanFinish = isValid;
            vm.CanNext = isValid;
        }
    }
}
