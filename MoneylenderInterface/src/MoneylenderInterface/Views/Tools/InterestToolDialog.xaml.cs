using System.Windows;

namespace MoneylenderInterface.Views.Tools {
	/// <summary>
	/// Interaction logic for InterestToolDialog.xaml
	/// </summary>
	public partial class InterestToolDialog : Window {
		/// <summary>
		/// Loads the layout from InterestToolDialog.xaml; must precede any use of its elements.
		/// </summary>
		public InterestToolDialog() {
			this.InitializeComponent();
		}
	}
}
