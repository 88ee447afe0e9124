/*
 * WPF page code-behind whose constructor only builds the elements declared in its XAML.
 */
using Microsoft.Win32;
using MoneylenderEntities;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Interop.Excel
{
    public partial class PreviewImport : Page
    {
        public PreviewImport()
        {
            InitializeComponent();
        }
    }
}
