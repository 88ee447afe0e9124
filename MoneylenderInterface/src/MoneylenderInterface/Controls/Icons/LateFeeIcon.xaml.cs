/*
 * A WPF user control whose content is defined only by its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Icons
{
    /// <summary>
    /// Interaction logic for LateFeeIcon.xaml
    /// </summary>
    public partial class LateFeeIcon : UserControl
    {
        public LateFeeIcon()
        {
            // Populates the control from that markup.
            InitializeComponent();
        }
    }
}
