using System.Windows;

namespace MoneylenderInterface.BackplaneProcess
{
    /// <summary>
    /// Hosts a wizard (an IBackplane): its current page, Back and Next through its DoSomething
    /// command, Finish (ShowDialog returns true) and Cancel.
    /// </summary>
    public partial class MultistepWindow : Window
    {
        public MultistepWindow()
        {
            InitializeComponent();
        }

        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
