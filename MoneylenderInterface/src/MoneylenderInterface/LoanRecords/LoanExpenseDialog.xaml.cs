/*
 * Code-behind for an expense dialog. It fills the description list from the configured expense
 * categories and applies Common.BindNumber to the amount box. It closes with DialogResult true or
 * false.
 */
using Moneylender2;
using MoneylenderEntities3;
using MoneylenderInterface;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.LoanRecords
{
	/// <summary>
	/// Interaction logic for LoanExpenseDialog.xaml
	/// </summary>
	public partial class LoanExpenseDialog : Window
	{
		public LoanExpenseDialog()
		{
			this.InitializeComponent();
			Common.BindNumber(this.txtAmount, TextBox.TextProperty, false);
			// ExpenseCategories is split on CR and LF, and each line is trimmed and sorted. For
			// example, "Rent\r\n\r\nFees " gives Fees then Rent. A blank line of spaces still adds
			// an empty item, and duplicates are kept.
			this.cmbDescription.Items.Clear();
			(from x in Common.currentSettings.ExpenseCategories.Split(new char[]
			{
				'\r',
				'\n'
			}, StringSplitOptions.RemoveEmptyEntries)
			select x.Trim() into x
			orderby x
			select x).ToList<string>().ForEach(delegate(string x)
			{
				this.cmbDescription.Items.Add(x);
			});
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
