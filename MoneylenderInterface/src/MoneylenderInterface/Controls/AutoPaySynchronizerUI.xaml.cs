/*
 * WPF user control whose code-behind only loads its XAML-declared layout on construction.
 */
using System.Windows.Controls;

namespace MoneylenderInterface.Controls {
    
    public partial class AutoPaySynchronizerUI : UserControl {
        
        public AutoPaySynchronizerUI() {
            InitializeComponent();
        }
    }
}
