/*
 * Page code-behind whose constructor only calls InitializeComponent to load its markup.
 */
using System.Windows.Controls;

namespace MoneylenderInterface.Interop.ImportMLP2Wizard
{
    public partial class ImportInfoPage : Page
    {
        public ImportInfoPage()
        {
            InitializeComponent();
        }
    }
}
