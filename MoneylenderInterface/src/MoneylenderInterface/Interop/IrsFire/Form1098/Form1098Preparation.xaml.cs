/*
 * A WPF page whose constructor calls InitializeComponent to load its markup and nothing more.
 */
using Microsoft.Win32;
using MoneylenderEntities;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Interop.IrsFire.Form1098
{
    public partial class Form1098Preparation : Page
    {
        public Form1098Preparation()
        {
            InitializeComponent();
        }
    }
}
