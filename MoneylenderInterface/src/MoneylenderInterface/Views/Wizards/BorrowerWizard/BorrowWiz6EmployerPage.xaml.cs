/*
 * Page for the borrower wizard's employer step, whose constructor only loads the layout defined in
 * its XAML.
 */
using System.Windows.Controls;

namespace MoneylenderInterface.Views.Wizards.BorrowerWizard
{
    /// <summary>
    /// Interaction logic for BorrowWiz6EmployerPage.xaml
    /// </summary>
    public partial class BorrowWiz6EmployerPage : Page
    {
        public BorrowWiz6EmployerPage()
        {
            InitializeComponent();
        }
    }
}
