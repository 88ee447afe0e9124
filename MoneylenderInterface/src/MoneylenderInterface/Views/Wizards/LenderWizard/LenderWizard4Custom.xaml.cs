/*
 * Page for the lender wizard's custom step, whose constructor only loads the layout defined in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Views.Wizards.LenderWizard
{
    /// <summary>
    /// Interaction logic for LenderWizard4Custom.xaml
    /// </summary>
    public partial class LenderWizard4Custom : Page
    {
        public LenderWizard4Custom()
        {
            InitializeComponent();
        }
    }
}
