using System.Windows;

namespace MoneylenderInterface.LoanRecords
{
    /// <summary>
    /// Interaction logic for ErrorList.xaml
    /// </summary>
    public partial class ErrorList : Window
    {
        public ErrorList()
        {
            // The XAML holds only an empty Grid, so there are no named elements.
            InitializeComponent();
        }
    }
}
