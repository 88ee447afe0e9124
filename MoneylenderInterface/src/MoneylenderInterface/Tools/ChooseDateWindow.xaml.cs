/*
 * Dialog whose OK and Cancel handlers only set DialogResult, which closes the window and returns
 * true or false from ShowDialog to the caller.
 */
namespace MoneylenderInterface.Tools
{
    /// <summary>
    /// Interaction logic for ChooseDateWindow.xaml
    /// </summary>
    public partial class ChooseDateWindow : System.Windows.Window
    {
        public ChooseDateWindow()
        {
            InitializeComponent();
        }

        private void Okay_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
