using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Status
{
	/// <summary>
	/// Interaction logic for LoanApplication.xaml
	/// </summary>
	public partial class LoanApplication : UserControl
	{
		/// <summary>
		/// Shows the pending application state and only loads its layout.
		/// </summary>
		public LoanApplication()
		{
			// Builds the XAML-defined tree; code touching named elements must follow this.
			this.InitializeComponent();
		}
	}
}
