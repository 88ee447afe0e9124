/*
 * Page for the lender wizard's Metro2 step, whose constructor only loads the layout defined in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Views.Wizards.LenderWizard
{
    /// <summary>
    /// Interaction logic for LenderWizard5Metro2.xaml
    /// </summary>
    public partial class LenderWizard5Metro2 : Page
    {
        public LenderWizard5Metro2()
        {
            InitializeComponent();
        }
    }
}
