/*
 * A WPF user control with no code of its own; its appearance lives in the XAML file.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Icons
{
    /// <summary>
    /// Interaction logic for InterestIcon.xaml
    /// </summary>
    public partial class InterestIcon : UserControl
    {
        public InterestIcon()
        {
            // Loads the element tree that markup declares.
            InitializeComponent();
        }
    }
}
