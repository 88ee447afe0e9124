/*
 * Code-behind for a page whose content comes entirely from its markup.
 */
using System.Windows.Controls;

namespace MoneylenderInterface.Templates.NewTemplate
{
    public partial class TemplateBasics : Page
    {
        public TemplateBasics()
        {
            InitializeComponent();
        }
    }
}
