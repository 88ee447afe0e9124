/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls
{
    public partial class CustomValues : UserControl
    {
        public CustomValues()
        {
            // Builds the XAML-declared elements; without this call the control stays empty.
            InitializeComponent();
        }
    }
}
