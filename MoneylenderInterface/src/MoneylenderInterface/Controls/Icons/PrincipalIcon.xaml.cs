/*
 * A WPF user control drawn only from its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Icons
{
    /// <summary>
    /// Interaction logic for PrincipalIcon.xaml
    /// </summary>
    public partial class PrincipalIcon : UserControl
    {
        public PrincipalIcon()
        {
            // Without this call the markup's content is never loaded.
            InitializeComponent();
        }
    }
}
