/*
 * Code-behind for a WPF page whose constructor only calls InitializeComponent, which builds the
 * page from its XAML markup.
 */
using Microsoft.Win32;
using MoneylenderEntities;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Interop.Excel
{
    /// <summary>
    /// Interaction logic for BorrowerMapFields.xaml
    /// </summary>
    public partial class BorrowerMapFields : Page
    {
        public BorrowerMapFields()
        {
            InitializeComponent();
        }
    }
}
