/*
 * Code-behind for a WPF tool window whose constructor only loads the layout declared in XAML.
 */
using System.Windows;

namespace MoneylenderInterface.Views.Tools {
    /// <summary>
    /// Interaction logic for CustomFieldDataAggregatorWindow.xaml
    /// </summary>
    public partial class CustomFieldDataAggregatorWindow : Window {
        public CustomFieldDataAggregatorWindow() {
            // Builds the XAML-declared controls; without this call the window opens empty.
            this.InitializeComponent();
        }
    }
}
