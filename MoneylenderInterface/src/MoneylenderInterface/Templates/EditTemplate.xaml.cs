using System.Windows;

namespace MoneylenderInterface.Templates
{
    /// <summary>
    /// Lists a template's items over an EditTemplateVM, which opens their editors.
    /// </summary>
    public partial class EditTemplate : Window
    {
        public EditTemplate()
        {
            InitializeComponent();
        }
    }
}
