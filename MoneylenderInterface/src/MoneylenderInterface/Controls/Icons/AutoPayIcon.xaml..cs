/*
 * Code-behind for an icon user control; all its content comes from the XAML loaded by
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Icons
{
    /// <summary>
    /// Interaction logic for AutoPayIcon.xaml
    /// </summary>
    public partial class AutoPayIcon : UserControl
    {
        public AutoPayIcon()
        {
            this.InitializeComponent();
        }
    }
}
