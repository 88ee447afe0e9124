/*
 * Dialog for an inventory item's name, amount and weight: each text box is bound at construction,
 * and the OK and Close handlers end the dialog through DialogResult.
 */
using MoneylenderBusiness.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Inventory
{
	/// Interaction logic for InventoryItemDialog.xaml
	public partial class InventoryItemDialog : Window
	{
		public InventoryItemDialog()
		{
			InitializeComponent ();
			// The named text boxes are only assigned once InitializeComponent has run, so the
			// bindings must come after that call.
			this.TxtItemName.CreateBinding (TextBox.TextProperty, false);
			this.TxtAmount.CreateBinding (TextBox.TextProperty, false);
			this.TxtWeight.CreateBinding (TextBox.TextProperty, false);
		}
		private void ButtonOkay_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void ButtonClose_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}
	}
}
