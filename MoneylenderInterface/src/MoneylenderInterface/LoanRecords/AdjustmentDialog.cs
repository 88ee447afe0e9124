/*
 * Dialog for entering one adjustment amount, bound at construction, whose OK and Close handlers
 * report the user's choice through DialogResult.
 */
using MoneylenderBusiness.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.LoanRecords
{
	/// Interaction logic for AdjustmentDialog.xaml
	public partial class AdjustmentDialog : Window
	{
		public AdjustmentDialog()
		{
			InitializeComponent ();
			this.TxtAmount.CreateBinding (TextBox.TextProperty, false);
		}
		private void ButtonOkay_Click (object sender, RoutedEventArgs e)
		{
			// On a window opened with ShowDialog, setting DialogResult closes it, and ShowDialog
			// returns this value.
			this.DialogResult = true;
		}
		private void ButtonClose_Click (object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}
	}
}
