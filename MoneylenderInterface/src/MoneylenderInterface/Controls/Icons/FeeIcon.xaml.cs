using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Icons
{
    /// <summary>
    /// Interaction logic for FeeIcon.xaml
    /// </summary>
    public partial class FeeIcon : UserControl
    {
        /// <summary>
        /// InitializeComponent loads FeeIcon.xaml; without it the control renders nothing.
        /// </summary>
        public FeeIcon()
        {
            InitializeComponent();
        }
    }
}
