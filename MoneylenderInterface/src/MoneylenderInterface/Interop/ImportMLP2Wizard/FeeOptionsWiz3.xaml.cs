/*
 * Code-behind for a wizard page that presets one of three fee radio buttons from the
 * ImportFromMLP2VM held in its DataContext, then passes user actions on to that view model.
 * Whenever the DataContext changes, the counts of the EscrowFees and OtherFees collections decide
 * which button starts out checked. When a radio button is checked, the split and keep-as-is
 * buttons call opposite conversion methods on the view model. Pressing Return in a text box calls
 * MoveFromWorkingToTotal.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System;
using System.Linq;

namespace MoneylenderInterface.Interop.ImportMLP2Wizard
{
    /// <summary>
    /// FeeOptionsWiz3.xaml interacttion logic
    /// </summary>
    public partial class FeeOptionsWiz3
    {
        public FeeOptionsWiz3()
        {
            InitializeComponent();
            this.DataContextChanged += FeeOptionsWiz3_DataContextChanged;
        }

        void FeeOptionsWiz3_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = this.DataContext as ImportFromMLP2VM;

            // Example: with 0 escrow fees, keep-as-is is checked; with 2 escrow fees and 0 other
            // fees, split is checked; with 2 of each, do-not-split is checked.
            if (viewModel.EscrowFees.Count < 1)
            {
                this.KeepFeeAsisRadioButton.IsChecked = true;
            }
            else
            {
                if (viewModel.OtherFees.Count < 1)
                {
                    this.SplitFeeRadioButton.IsChecked = true;
                }
                else
                {
                    this.DoNotSplitFeeRadioButton.IsChecked = true;
                }
            }

        }

        private void TextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                (this.DataContext as ImportFromMLP2VM).MoveFromWorkingToTotal();
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as ImportFromMLP2VM;

            if (this.SplitFeeRadioButton.IsChecked == true)
            {
                viewModel.Convert1008GFTo1008E();
            }
            else if (this.KeepFeeAsisRadioButton.IsChecked == true)
            {
                viewModel.Convert1008ETo1008GF();
            }
        }

    }
}
