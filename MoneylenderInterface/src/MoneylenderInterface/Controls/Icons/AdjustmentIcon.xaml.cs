/*
 * A WPF user control with no logic beyond loading the element tree declared in its paired XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Icons
{
    /// <summary>
    /// Interaction logic for AdjustmentIcon.xaml
    /// </summary>
    public partial class AdjustmentIcon : UserControl
    {
        public AdjustmentIcon()
        {
            InitializeComponent();
        }
    }
}
