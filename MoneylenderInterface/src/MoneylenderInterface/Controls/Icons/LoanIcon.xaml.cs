using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls.Icons
{
    /// <summary>
    /// Interaction logic for LoanIcon.xaml
    /// </summary>
    public partial class LoanIcon : UserControl
    {
        /// <summary>
        /// InitializeComponent loads LoanIcon.xaml; without it the control renders nothing.
        /// </summary>
        public LoanIcon()
        {
            InitializeComponent();
        }
    }
}
