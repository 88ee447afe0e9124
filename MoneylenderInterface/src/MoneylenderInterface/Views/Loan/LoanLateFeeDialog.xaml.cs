/*
 * Modal WPF window for entering a late fee; either button handler sets DialogResult, which closes
 * it and returns true or false from ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Views.Loan {
    public partial class LoanLateFeeDialog : Window {
        public LoanLateFeeDialog() {
            InitializeComponent();
            // Must follow InitializeComponent, which creates FeeTB from the XAML.
            Common.SetBinding( FeeTB, TextBox.TextProperty, false );
        }

        void OKClick( object sender, RoutedEventArgs e ) {
            this.DialogResult = true;
        }

        void CancelClick( object sender, RoutedEventArgs e ) {
            this.DialogResult = false;
        }
    }
}
