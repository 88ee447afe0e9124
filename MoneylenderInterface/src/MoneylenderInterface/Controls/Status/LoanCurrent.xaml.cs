using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Status
{
	/// <summary>
	/// Interaction logic for LoanCurrent.xaml
	/// </summary>
	public partial class LoanCurrent : UserControl
	{
		/// <summary>
		/// Shows the current loan state and only loads its layout.
		/// </summary>
		public LoanCurrent()
		{
			// Named elements from the XAML stay null until this call returns.
			this.InitializeComponent();
		}
	}
}
