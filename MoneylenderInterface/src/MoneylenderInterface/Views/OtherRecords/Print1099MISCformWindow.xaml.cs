/*
 * Window code-behind; the constructor's single call loads the controls declared in the paired XAML
 * markup.
 */
#region

using System.Windows;

#endregion

namespace MoneylenderInterface.Views.OtherRecords
{
    /// <summary>
    ///     Interaction logic for Print1099MISCformWindow.xaml
    /// </summary>
    public partial class Print1099MISCformWindow : Window
    {
        public Print1099MISCformWindow()
        {
            InitializeComponent();
        }
    }
}
