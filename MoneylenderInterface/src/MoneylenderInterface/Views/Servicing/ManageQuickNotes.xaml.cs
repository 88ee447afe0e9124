/*
 * Window code-behind holding only a constructor, which builds the window's controls from the
 * accompanying XAML markup.
 */
#region

using System.Windows;
using System.Windows.Controls;

#endregion

namespace MoneylenderInterface.Views.Servicing
{
    /// <summary>
    ///     Interaction logic for ManageQuickNotes.xaml
    /// </summary>
    public partial class ManageQuickNotes : Window
    {
        public ManageQuickNotes()
        {
            InitializeComponent();
        }
    }
}
