using System.Windows.Controls;

namespace MoneylenderInterface.Templates.NewTemplate
{
    /// <summary>
    /// The new-template wizard's last page: the templates and reports printed after the new one.
    /// </summary>
    public partial class TemplateChaining : Page
    {
        public TemplateChaining()
        {
            InitializeComponent();
        }
    }
}
