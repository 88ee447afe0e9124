/*
 * The constructor of this WPF page only calls InitializeComponent, which creates the elements and
 * bindings declared in its markup.
 */
using Microsoft.Win32;
using MoneylenderEntities;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Interop.Excel
{
    /// <summary>
    /// Interaction logic for ImportComplete.xaml
    /// </summary>
    public partial class ImportComplete : Page
    {
        public ImportComplete()
        {
            InitializeComponent();
        }
    }
}
