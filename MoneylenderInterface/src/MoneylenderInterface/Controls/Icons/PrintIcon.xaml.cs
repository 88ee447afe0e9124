using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Icons
{
    /// <summary>
    /// Interaction logic for PrintIcon.xaml
    /// </summary>
    public partial class PrintIcon : UserControl
    {
        /// <summary>
        /// InitializeComponent loads PrintIcon.xaml; without it the control renders with no
        /// content.
        /// </summary>
        public PrintIcon()
        {
            InitializeComponent();
        }
    }
}
