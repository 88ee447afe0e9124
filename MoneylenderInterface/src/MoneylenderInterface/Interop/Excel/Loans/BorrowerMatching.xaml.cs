/*
 * Code-behind for the BorrowerMatching WPF page; the constructor sets up the controls declared in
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
    /// Interaction logic for BorrowerMatching.xaml
    /// </summary>
    public partial class BorrowerMatching : System.Windows.Controls.Page
    {
        public BorrowerMatching()
        {
            // Until this runs, fields for named XAML elements remain null.
            InitializeComponent();
        }
    }
}
