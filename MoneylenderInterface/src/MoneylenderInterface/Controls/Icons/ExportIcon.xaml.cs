using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Icons
{
    /// <summary>
    /// Interaction logic for ExportIcon.xaml
    /// </summary>
    public partial class ExportIcon : UserControl
    {
        /// <summary>
        /// InitializeComponent loads ExportIcon.xaml; without it the control renders with no
        /// content.
        /// </summary>
        public ExportIcon()
        {
            InitializeComponent();
        }
    }
}
