using System.Windows;

namespace MoneylenderInterface.Templates
{
    /// <summary>
    /// Lists the report templates or templates of a source file (the one included with Moneylender,
    /// a template file or another portfolio) over an ImportTemplatesVM, for import into the portfolio.
    /// </summary>
    public partial class ImportTemplatesDialog : Window
    {
        public ImportTemplatesDialog()
        {
            InitializeComponent();
        }
    }
}
