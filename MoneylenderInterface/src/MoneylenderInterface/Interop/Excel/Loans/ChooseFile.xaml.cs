/*
 * Code-behind for the ChooseFile WPF page; constructing it builds the visual tree described in its
 * XAML.
 */
using Microsoft.Win32;
using MoneylenderEntities;
using MoneylenderInterface.Interop.Excel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MineDex;

namespace MoneylenderInterface.Interop.Excel.Loans
{
    /// <summary>
    /// Interaction logic for ChooseFile.xaml
    /// </summary>
    public partial class ChooseFile : System.Windows.Controls.Page
    {
        public ChooseFile()
        {
            // Named controls from the markup can be used only after this call.
            InitializeComponent();
        }
    }
}
