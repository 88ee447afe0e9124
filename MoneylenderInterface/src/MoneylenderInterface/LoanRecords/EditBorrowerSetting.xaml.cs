using System.Windows;

namespace MoneylenderInterface.LoanRecords
{
    /// <summary>
    /// Picks a borrower for a loan and the terms of the assignment (EditBorrowerSettingsVM).
    /// </summary>
    public partial class EditBorrowerSetting : Window
    {
        public EditBorrowerSetting()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
