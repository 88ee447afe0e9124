/*
 * Holds only the constructor of a WPF page, which creates the page's XAML-declared elements
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Interop.ImportMLP2Wizard
{
    /// <summary>
    /// Interaction logic for ImportProgressWiz5.xaml
    /// </summary>
    public partial class ImportProgressWiz5 : Page
    {
        public ImportProgressWiz5()
        {
            InitializeComponent();
        }
    }
}
