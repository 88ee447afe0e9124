/*
 * Window code-behind for the reports area; its constructor just loads the layout described in
 * XAML.
 */
#region

using System.Windows;

#endregion

namespace MoneylenderInterface.Views.Reports
{
    /// <summary>
    ///     Interaction logic for LoanDetailSDFwindow.xaml
    /// </summary>
    public partial class LoanDetailSDFwindow : Window
    {
        public LoanDetailSDFwindow()
        {
            InitializeComponent();
        }
    }
}
