using System.Windows;

namespace MoneylenderInterface.Views.OtherRecords
{
    /// <summary>
    /// The portfolio's borrowers (ManageRecordsVM); Select closes it with the selected one picked.
    /// </summary>
    public partial class ManageBorrowersWindow : Window
    {
        public ManageBorrowersWindow()
        {
            InitializeComponent();
        }

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
