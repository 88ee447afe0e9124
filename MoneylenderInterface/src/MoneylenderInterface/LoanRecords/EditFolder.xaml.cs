/*
 * Modal dialog whose buttons only set DialogResult, true for OK and false for Close, which closes
 * it and tells the ShowDialog caller which was pressed.
 */
using System.Windows;

namespace MoneylenderInterface.LoanRecords
{
    /// <summary>
    /// Interaction logic for EditFolder.xaml
    /// </summary>
    public partial class EditFolder : Window
    {
        public EditFolder()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }


        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
