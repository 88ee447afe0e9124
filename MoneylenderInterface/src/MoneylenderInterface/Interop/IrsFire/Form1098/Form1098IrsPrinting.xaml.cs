/*
 * WPF page code-behind with just a constructor, which calls InitializeComponent to create the
 * elements its XAML markup declares.
 */
using System.Windows;
using System.Windows.Controls;

using IRS_FIRE;
using MoneylenderEntities;
using Microsoft.Win32;

namespace MoneylenderInterface.Interop.IrsFire.Form1098
{
    /// <summary>
    /// Interaction logic for Form1098IrsPrinting.xaml
    /// </summary>
    public partial class Form1098IrsPrinting : Page
    {
        public Form1098IrsPrinting()
        {
            InitializeComponent();
        }
    }
}
