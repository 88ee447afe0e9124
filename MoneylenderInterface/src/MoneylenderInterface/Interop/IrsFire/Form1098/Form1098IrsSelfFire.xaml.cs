/*
 * Code-behind for a WPF page whose constructor runs only InitializeComponent, loading the controls
 * the page's XAML file defines.
 */
using Microsoft.Win32;
using MoneylenderEntities;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Interop.IrsFire.Form1098
{
    /// <summary>
    /// Interaction logic for Form1098IrsSelfFire.xaml
    /// </summary>
    public partial class Form1098IrsSelfFire : Page
    {
        public Form1098IrsSelfFire()
        {
            InitializeComponent();
        }
    }
}
