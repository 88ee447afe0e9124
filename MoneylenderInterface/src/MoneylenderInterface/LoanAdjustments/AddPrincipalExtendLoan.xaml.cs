/*
 * Window with an editable amount box and read-only text blocks for the old and new maturity dates
 * and future interest, all bound at construction.
 */
using MoneylenderBusiness.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.LoanAdjustments
{
	/// Interaction logic for AddPrincipalExtendLoan.xaml
	public partial class AddPrincipalExtendLoan : Window
	{
		public AddPrincipalExtendLoan()
		{
			InitializeComponent ();
			this.TxtAmount.CreateBinding (TextBox.TextProperty,false);
			this.TxtMaturityDateOld.CreateBinding (TextBlock.TextProperty, true);
			this.TxtMaturityDateNew.CreateBinding (TextBlock.TextProperty, true);
			this.TxtFutureInterest.CreateBinding (TextBlock.TextProperty, true);
		}
	}
}
