/*
 * Code-behind for a loan status indicator control; its only work is loading the XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Linq.Expressions;
using System.Windows.Controls.Primitives;
using MoneylenderInterface;

namespace MoneylenderInterface.Controls.Status
{
    /// <summary>
    /// Interaction logic for LoanLate90.xaml
    /// </summary>
    public partial class LoanLate90 : UserControl
    {
        public LoanLate90()
        {
            this.InitializeComponent();
        }
    }
}
