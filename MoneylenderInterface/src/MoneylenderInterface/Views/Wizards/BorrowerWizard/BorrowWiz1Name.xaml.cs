using System.Windows.Controls;

namespace MoneylenderInterface.Views.Wizards.BorrowerWizard
{
    /// <summary>
    /// Interaction logic for BorrowWiz1Name.xaml
    /// </summary>
    public partial class BorrowWiz1Name : Page
    {
        /// <summary>
        /// Only loads the markup; this borrower page has no code-behind logic.
        /// </summary>
        public BorrowWiz1Name()
        {
            InitializeComponent();
        }
    }
}
