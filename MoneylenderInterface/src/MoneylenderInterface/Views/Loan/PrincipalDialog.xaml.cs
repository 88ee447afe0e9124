/*
 * Modal WPF window for entering a principal amount; either button handler sets DialogResult, which
 * closes it and returns true or false from ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Views.Loan {
    public partial class PrincipalDialog : Window {
        public PrincipalDialog() {
            InitializeComponent();
            // Must follow InitializeComponent, which creates PrincipalTB from the XAML.
            Common.SetBinding( PrincipalTB, TextBox.TextProperty, false );
        }

        void OKClick( object sender, RoutedEventArgs e ) {
            this.DialogResult = true;
        }

        void CancelClick( object sender, RoutedEventArgs e ) {
            this.DialogResult = false;
        }
    }
}
