using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Icons
{
    /// <summary>
    /// Interaction logic for MenuIcon.xaml
    /// </summary>
    public partial class MenuIcon : UserControl
    {
        /// <summary>
        /// InitializeComponent loads MenuIcon.xaml; without it the control renders nothing.
        /// </summary>
        public MenuIcon()
        {
            InitializeComponent();
        }
    }
}
