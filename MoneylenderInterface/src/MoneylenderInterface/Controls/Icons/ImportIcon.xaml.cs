using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Icons
{
    /// <summary>
    /// Interaction logic for ImportIcon.xaml
    /// </summary>
    public partial class ImportIcon : UserControl
    {
        /// <summary>
        /// InitializeComponent loads ImportIcon.xaml; without it the control renders with no
        /// content.
        /// </summary>
        public ImportIcon()
        {
            InitializeComponent();
        }
    }
}
