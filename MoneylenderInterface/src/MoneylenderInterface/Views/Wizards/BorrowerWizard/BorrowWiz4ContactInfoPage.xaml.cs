/*
 * Page for the borrower wizard's contact-info step, whose constructor only loads the layout
 * defined in its XAML.
 */
using System.Windows.Controls;

namespace MoneylenderInterface.Views.Wizards.BorrowerWizard
{
    /// <summary>
    /// Interaction logic for BorrowWiz4ContactInfoPage.xaml
    /// </summary>
    public partial class BorrowWiz4ContactInfoPage : Page
    {
        public BorrowWiz4ContactInfoPage()
        {
            InitializeComponent();
        }
    }
}
