/*
 * Window code-behind in which the constructor does nothing but build the window from its XAML
 * markup.
 */
#region

using System.Windows;

#endregion

namespace MoneylenderInterface.Views.OtherRecords
{
    /// <summary>
    ///     Interaction logic for PrintSub1098FormWindow.xaml
    /// </summary>
    public partial class PrintSub1098FormWindow : Window
    {
        public PrintSub1098FormWindow()
        {
            InitializeComponent();
        }
    }
}
