using System.Windows;

namespace MoneylenderInterface.Views.OtherRecords
{
    /// <summary>
    /// The borrower list (ManageBorrowersVM); Select closes it with the selected borrower.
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
