using System.Windows;

namespace MoneylenderInterface.VariableInterest
{
    /// <summary>
    /// A rate index (PrimeIndex): its name and rate code.
    /// </summary>
    public partial class EditIndex : Window
    {
        public EditIndex()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
