/*
 * Code-behind for a WPF page whose constructor only loads the page's XAML through
 * InitializeComponent.
 */
using Microsoft.Win32;
using MoneylenderEntities;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Interop.Excel
{
    public partial class ChooseExcelFile : Page
    {
        public ChooseExcelFile()
        {
            InitializeComponent();
        }
    }
}
