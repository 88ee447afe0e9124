/*
 * Page for the lender wizard's mailing step, which only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Views.Wizards.LenderWizard
{
    public partial class LenderWizard2Mailing : Page
    {
        public LenderWizard2Mailing()
        {
            InitializeComponent();
        }
    }
}
