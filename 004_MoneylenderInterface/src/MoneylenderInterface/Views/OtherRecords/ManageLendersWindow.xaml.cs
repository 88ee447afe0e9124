using System.Windows;

namespace MoneylenderInterface.Views.OtherRecords
{
    /// <summary>
    /// The lender list (ManageLendersVM); Select closes it with the selected lender.
    /// </summary>
    public partial class ManageLendersWindow : Window
    {
        public ManageLendersWindow()
        {
            InitializeComponent();
        }

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
