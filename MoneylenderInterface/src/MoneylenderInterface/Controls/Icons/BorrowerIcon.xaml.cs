/*
 * A WPF user control drawn entirely by its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Icons
{
    /// <summary>
    /// Interaction logic for BorrowerIcon.xaml
    /// </summary>
    public partial class BorrowerIcon : UserControl
    {
        public BorrowerIcon()
        {
            // Skipping this call leaves the control empty.
            InitializeComponent();
        }
    }
}
