/*
 * Code-behind for a dialog whose OK and Cancel handlers report the user's choice as a DialogResult
 * of true or false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Linq.Expressions;
using System.Windows.Controls.Primitives;

namespace MoneylenderInterface.BackplaneProcess
{
    /// <summary>
    /// Interaction logic for SingleStepWindow.xaml
    /// </summary>
    public partial class SingleStepWindow : Window
    {
        public SingleStepWindow()
        {
            this.InitializeComponent();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window, and ShowDialog returns this value to the
            // caller.
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
