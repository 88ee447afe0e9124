/*
 * Code-behind for a Form 1098 namespace WPF page, with a constructor that only builds the page's
 * XAML-declared content via InitializeComponent.
 */
using IRS_FIRE;
using Microsoft.Win32;
using MoneylenderEntities;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Interop.IrsFire.Form1098
{
    /// <summary>
    /// Interaction logic for Form1098PrintForms.xaml
    /// </summary>
    public partial class Form1098PrintForms : Page
    {
        public Form1098PrintForms()
        {
            InitializeComponent();
        }
    }
}
