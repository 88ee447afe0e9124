using System.Windows;

namespace MoneylenderInterface.Views.OtherRecords
{
    /// <summary>
    /// The portfolio's lenders (ManageRecordsVM); Select closes it with the selected one picked.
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
