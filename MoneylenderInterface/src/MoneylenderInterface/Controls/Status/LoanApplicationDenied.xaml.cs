using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Status
{
	/// <summary>
	/// Interaction logic for LoanApplicationDenied.xaml
	/// </summary>
	public partial class LoanApplicationDenied : UserControl
	{
		/// <summary>
		/// The namespace must match this view's XAML x:Class, whatever folder holds it.
		/// </summary>
		public LoanApplicationDenied()
		{
			// Builds the XAML-defined tree before any named element is used.
			this.InitializeComponent();
		}
	}
}
