/*
 * Code-behind for a WPF page whose constructor just calls InitializeComponent to build its XAML.
 */
using IRS_FIRE;
using Microsoft.Win32;
using MoneylenderEntities;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Interop.IrsFire.Form1098
{
    public partial class Form1098PayFile : Page
    {
        public Form1098PayFile()
        {
            InitializeComponent();
        }
    }
}
