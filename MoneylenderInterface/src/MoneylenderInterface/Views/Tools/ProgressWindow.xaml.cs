using System.Windows;

namespace MoneylenderInterface.Views.Tools
{
    /// <summary>
    /// Shows the progress (ProgressVal of ProgressMax) of work running in the background.
    /// </summary>
    public partial class ProgressWindow : Window
    {
        public ProgressWindow()
        {
            InitializeComponent();
        }
    }
}
