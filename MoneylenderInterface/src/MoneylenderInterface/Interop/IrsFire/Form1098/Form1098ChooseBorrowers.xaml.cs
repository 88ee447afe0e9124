/*
 * Code-behind for a WPF page in the Form 1098 namespace whose constructor does nothing beyond
 * calling InitializeComponent on its markup.
 */
using Microsoft.Win32;
using MoneylenderEntities;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Interop.IrsFire.Form1098
{
    /// <summary>
    /// Interaction logic for Form1098ChooseBorrowers.xaml
    /// </summary>
    public partial class Form1098ChooseBorrowers : Page
    {
        public Form1098ChooseBorrowers()
        {
            InitializeComponent();
        }
    }
}
