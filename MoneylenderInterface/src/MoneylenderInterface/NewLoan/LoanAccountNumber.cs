/*
 * A loan account number page that only loads its XAML.
 */
using System.Windows.Controls;

namespace MoneylenderInterface.NewLoan;

public partial class LoanAccountNumber : Page
{
	public LoanAccountNumber()
	{
		InitializeComponent();
	}
}
