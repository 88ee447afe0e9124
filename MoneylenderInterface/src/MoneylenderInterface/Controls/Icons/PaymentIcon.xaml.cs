/*
 * A WPF user control with no code-behind logic; its markup defines everything it shows.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Icons
{
    /// <summary>
    /// Interaction logic for PaymentIcon.xaml
    /// </summary>
    public partial class PaymentIcon : UserControl
    {
        public PaymentIcon()
        {
            // Loads that markup.
            InitializeComponent();
        }
    }
}
