/*
 * Code-behind for an icon user control; it has no logic beyond loading its XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Icons
{
    /// <summary>
    /// Interaction logic for CalculatorIcon.xaml
    /// </summary>
    public partial class CalculatorIcon : UserControl
    {
        public CalculatorIcon()
        {
            this.InitializeComponent();
        }
    }
}
