using System.Windows;

namespace MoneylenderInterface.Views.File
{
    /// <summary>
    /// Shown while a portfolio's indexes are rebuilt.
    /// </summary>
    public partial class ReindexProgressDialog : Window
    {
        public ReindexProgressDialog()
        {
            InitializeComponent();
        }
    }
}
