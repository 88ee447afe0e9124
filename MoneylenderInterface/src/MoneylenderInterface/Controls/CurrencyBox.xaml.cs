using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls
{
    /// <summary>
    /// Interaction logic for CurrencyBox.xaml
    /// </summary>
    public partial class CurrencyBox : TextBox
    {
        public CurrencyBox()
        {
            // Loads the matching XAML, which declares the control as a plain TextBox.
            InitializeComponent();
        }
    }
}
