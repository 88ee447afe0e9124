/*
 * Code-behind for a dialog window. It applies Common.BindNumber to the Text property of the limit
 * box. Its save and cancel handlers set DialogResult to true or false, which closes a window
 * opened with ShowDialog and hands that result to the caller.
 */
using Moneylender2;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface;
using MoneylenderInterface.ViewModels.OtherRecords;
using MoneylenderInterface.ViewModels.Wizards;
using MoneylenderInterface.Views.OtherRecords;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.LoanRecords
{
	/// <summary>
	/// Interaction logic for EditLenderSetting.xaml
	/// </summary>
	public partial class EditLenderSetting : Window
	{
		public EditLenderSetting()
		{
			this.InitializeComponent();
			Common.BindNumber(this.txtLimit, TextBox.TextProperty, false);
		}

		public void Save_Click(object sender, EventArgs e)
		{
			base.DialogResult = new bool?(true);
		}

		public void Cancel_Click(object sender, EventArgs e)
		{
			base.DialogResult = new bool?(false);
		}
	}
}
