/*
 * WPF dialog code-behind; its only logic is loading the XAML-declared content in the constructor.
 */
#region

using System.Windows;

#endregion

namespace MoneylenderInterface.Views.Loan
{
    /// <summary>
    ///     Interaction logic for ManageFeesDialog.xaml
    /// </summary>
    public partial class ManageFeesDialog : Window
    {
        public ManageFeesDialog()
        {
            InitializeComponent();
        }
    }
}
