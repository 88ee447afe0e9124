/*
 * WPF page code-behind; the constructor only builds the layout declared in the page's XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Interop.Excel.Loans
{
    /// <summary>
    /// Interaction logic for Progress.xaml
    /// </summary>
    public partial class Progress : Page
    {
        public Progress()
        {
            InitializeComponent();
        }
    }
}
