/*
 * Code-behind for a list item user control; it has no logic beyond loading its XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls
{
    /// <summary>
    /// Interaction logic for PrintTemplateListItem.xaml
    /// </summary>
    public partial class PrintTemplateListItem : UserControl
    {
        public PrintTemplateListItem()
        {
            this.InitializeComponent();
        }
    }
}
