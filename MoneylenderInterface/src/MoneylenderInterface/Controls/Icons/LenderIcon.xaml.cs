using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Icons
{
    /// <summary>
    /// Interaction logic for LenderIcon.xaml
    /// </summary>
    public partial class LenderIcon : UserControl
    {
        /// <summary>
        /// InitializeComponent loads LenderIcon.xaml; without it the control renders with no
        /// content.
        /// </summary>
        public LenderIcon()
        {
            InitializeComponent();
        }
    }
}
