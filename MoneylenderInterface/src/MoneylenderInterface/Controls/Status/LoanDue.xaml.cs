using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Status
{
	/// <summary>
	/// Interaction logic for LoanDue.xaml
	/// </summary>
	public partial class LoanDue : UserControl
	{
		/// <summary>
		/// Shows the due loan state and only loads its layout.
		/// </summary>
		public LoanDue()
		{
			// Named elements from the XAML stay null until this call returns.
			this.InitializeComponent();
		}
	}
}
