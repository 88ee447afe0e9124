/*
 * Code-behind for a dialog that applies Common.BindNumber to the amount box's Text and closes with
 * DialogResult true on save or false on cancel.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.LoanRecords
{
	/// <summary>
	/// Interaction logic for ExtensionDialog.xaml
	/// </summary>
	public partial class ExtensionDialog : Window
	{
		public ExtensionDialog()
		{
			this.InitializeComponent();
			Common.BindNumber(this.txtAmount, TextBox.TextProperty, false);
		}

		private void Save_Click(object sender, RoutedEventArgs e)
		{
			base.DialogResult = new bool?(true);
		}

		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			base.DialogResult = new bool?(false);
		}
	}
}
