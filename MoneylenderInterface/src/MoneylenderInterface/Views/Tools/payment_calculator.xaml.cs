using System.Windows;

namespace MoneylenderInterface.Views.Tools {
	/// <summary>
	/// Interaction logic for Payment Calculator.xaml
	/// </summary>
	public partial class Payment_Calculator : Window {
		/// <summary>
		/// Loads the layout from Payment_Calculator.xaml; must precede any use of its elements.
		/// </summary>
		public Payment_Calculator() {
			this.InitializeComponent();
		}
	}
}
