/*
 * Unlike FolderIcon, this WPF user control exposes no properties, and its drawing comes only from
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Icons
{
    /// <summary>
    /// Interaction logic for OpenFolderIcon.xaml
    /// </summary>
    public partial class OpenFolderIcon : UserControl
    {
        public OpenFolderIcon()
        {
            // Builds that drawing from the markup.
            InitializeComponent();
        }
    }
}
