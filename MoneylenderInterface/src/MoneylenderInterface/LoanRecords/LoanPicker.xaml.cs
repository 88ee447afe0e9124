using System.Windows;

namespace MoneylenderInterface.LoanRecords
{
    /// <summary>
    /// Every loan with its borrower, narrowed by the words searched (LoanPickerVM); Select picks one.
    /// </summary>
    public partial class LoanPicker : Window
    {
        public LoanPicker()
        {
            InitializeComponent();
        }

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
