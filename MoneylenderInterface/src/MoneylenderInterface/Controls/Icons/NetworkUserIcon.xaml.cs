/*
 * A WPF user control with no state or behavior; its visuals are declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Icons
{
    /// <summary>
    /// Interaction logic for NetworkUserIcon.xaml
    /// </summary>
    public partial class NetworkUserIcon : UserControl
    {
        public NetworkUserIcon()
        {
            // Without this call the control stays empty.
            InitializeComponent();
        }
    }
}
