/*
 * Dialog code-behind; InitializeComponent in the constructor creates the window from its XAML
 * declaration.
 */
#region

using System.Windows;

#endregion

namespace MoneylenderInterface.Views.Servicing
{
    /// <summary>
    ///     Interaction logic for QuickNoteDialog.xaml
    /// </summary>
    public partial class QuickNoteDialog : Window
    {
        public QuickNoteDialog()
        {
            InitializeComponent();
        }
    }
}
