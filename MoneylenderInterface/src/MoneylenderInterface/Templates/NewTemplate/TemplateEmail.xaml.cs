using System.Windows.Controls;

namespace MoneylenderInterface.Templates.NewTemplate
{
    /// <summary>
    /// The new-template wizard's e-mail page: subject, message and how the PDF goes with it.
    /// </summary>
    public partial class TemplateEmail : Page
    {
        public TemplateEmail()
        {
            InitializeComponent();
        }
    }
}
