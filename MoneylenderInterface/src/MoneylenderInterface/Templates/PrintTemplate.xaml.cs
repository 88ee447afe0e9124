using System.Windows;

namespace MoneylenderInterface.Templates
{
    /// <summary>
    /// Interaction logic for PrintTemplate.xaml
    /// </summary>
    public partial class PrintTemplate : Window
    {
        public PrintTemplate()
        {
            // Builds the window from PrintTemplate.xaml; without this call the window stays empty.
            InitializeComponent();
        }
    }
}
