/*
 * A WPF page whose constructor only builds its XAML content through InitializeComponent.
 */
using Microsoft.Win32;
using MoneylenderEntities;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Interop.IrsFire.Form1098
{
    public partial class Form1098DataCheck : Page
    {
        public Form1098DataCheck()
        {
            InitializeComponent();
        }
    }
}
