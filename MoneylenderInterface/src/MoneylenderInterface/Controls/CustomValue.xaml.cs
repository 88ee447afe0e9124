/*
 * Constructing this WPF user control only instantiates its XAML-defined content.
 */
using System.Windows.Controls;

namespace MoneylenderInterface.Controls {
    
    public partial class CustomValue : UserControl {
        
        public CustomValue() {
            InitializeComponent();
        }
    }
}
