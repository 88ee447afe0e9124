/*
 * Dialog whose Cancel and Activate buttons close it with a false or true DialogResult, which the
 * caller of ShowDialog then reads.
 */
using System.Windows;

namespace NyxLicensing
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Activate_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
