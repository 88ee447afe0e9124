/*
 * Page for the lender wizard's company step, whose code-behind only loads the layout defined in
 * its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Views.Wizards.LenderWizard
{
    /// <summary>
    /// Interaction logic for LenderWizard1Company.xaml
    /// </summary>
    public partial class LenderWizard1Company : Page
    {
        public LenderWizard1Company()
        {
            InitializeComponent();
        }

    }
}
