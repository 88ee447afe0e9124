/*
 * Code-behind for the ChooseLoanWizard WPF page; creating an instance loads the page's controls
 * and layout from its XAML markup.
 */
using Microsoft.Win32;
using MoneylenderEntities;
using MoneylenderInterface.Interop.Excel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MineDex;
using MoneylenderInterface.Interop.Excel.Loans;

namespace MoneylenderInterface.Interop.Excel.Loans
{
    /// <summary>
    /// Interaction logic for ChooseLoanWizard.xaml
    /// </summary>
    public partial class ChooseLoanWizard : System.Windows.Controls.Page
    {
        public ChooseLoanWizard()
        {
            // This call must come first in the constructor, because fields for named XAML elements
            // stay null until it has run.
            InitializeComponent();
        }
    }
}
