/*
 * Code-behind for a loan status indicator control; it has no logic beyond loading its XAML through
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
    /// Interaction logic for LoanClosedUnsatisfied.xaml
    /// </summary>
    public partial class LoanClosedUnsatisfied : UserControl
    {
        public LoanClosedUnsatisfied()
        {
            this.InitializeComponent();
        }
    }
}
