/*
 * Page for the lender wizard's address step, whose code-behind only loads the layout defined in
 * its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Views.Wizards.LenderWizard
{
    /// <summary>
    /// Interaction logic for LenderWizard3Address.xaml
    /// </summary>
    public partial class LenderWizard3Address : Page
    {
        public LenderWizard3Address()
        {
            InitializeComponent();
        }
    }
}
