/*
 * Code-behind for the ChooseLender WPF page; the constructor loads the layout defined in its XAML.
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
    /// Interaction logic for ChooseLender.xaml
    /// </summary>
    public partial class ChooseLender : System.Windows.Controls.Page
    {
        public ChooseLender()
        {
            // Any element named in the markup is null until this call completes.
            InitializeComponent();
        }
    }
}
