using System.Windows.Controls;
using System.Windows.Data;

namespace MoneylenderEntities3.Statements
{
    /// <summary>
    /// The print preview window: shows the fixed document given as its DataContext, with the
    /// viewer's own print, zoom and page buttons.
    /// </summary>
    public class PrintPreview : System.Windows.Window
    {
        public PrintPreview()
        {
            Title = "Print Preview";
            Width = 900;
            Height = 700;
            var viewer = new DocumentViewer();
            viewer.SetBinding(DocumentViewer.DocumentProperty, new Binding());
            Content = viewer;
        }
    }
}
