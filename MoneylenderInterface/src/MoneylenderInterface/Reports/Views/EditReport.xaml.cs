using System.Windows;

namespace MoneylenderInterface.Reports.Views
{
    /// <summary>
    /// The report designer over an EditReportVM; OK closes it with true, and the caller saves.
    /// </summary>
    public partial class EditReport : Window
    {
        public EditReport()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
