/*
 * Dialog code-behind with no logic of its own: the constructor builds the window from its XAML
 * definition.
 */
#region

using System.Windows;

#endregion

namespace MoneylenderInterface.Views.Loan
{
    /// <summary>
    ///     Interaction logic for ManageLateFeeSettingsDialog.xaml
    /// </summary>
    public partial class ManageLateFeeSettingsDialog : Window
    {
        public ManageLateFeeSettingsDialog()
        {
            InitializeComponent();
        }
    }
}
