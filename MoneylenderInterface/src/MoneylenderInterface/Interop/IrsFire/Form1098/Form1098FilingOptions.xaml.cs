/*
 * Code-behind for a Form 1098 namespace page; its constructor's single step, InitializeComponent,
 * creates the controls and bindings declared in XAML.
 */
using IRS_FIRE;
using Microsoft.Win32;
using MoneylenderEntities;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Interop.IrsFire.Form1098
{
    /// <summary>
    /// Interaction logic for Form1098FilingOptions.xaml
    /// </summary>
    public partial class Form1098FilingOptions : Page
    {
        public Form1098FilingOptions()
        {
            InitializeComponent();
        }
    }
}
