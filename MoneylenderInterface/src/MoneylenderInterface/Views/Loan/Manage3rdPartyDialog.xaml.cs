/*
 * Window code-behind whose constructor just loads the content declared in the matching XAML markup
 * file.
 */
#region

using System.Windows;

#endregion

namespace MoneylenderInterface.Views.Loan
{
    /// <summary>
    ///     Interaction logic for Manage3rdPartyDialog.xaml
    /// </summary>
    public partial class Manage3rdPartyDialog : Window
    {
        public Manage3rdPartyDialog()
        {
            InitializeComponent();
        }
    }
}
