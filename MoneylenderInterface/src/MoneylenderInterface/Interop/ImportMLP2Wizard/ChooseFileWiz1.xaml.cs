/*
 * Code-behind for a WPF wizard page whose only logic is in its text-changed handler.
 */
using Microsoft.Win32;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.XPath;

namespace MoneylenderInterface.Interop.ImportMLP2Wizard
{
    /// <summary>
    /// Interaction logic for ChooseFileWiz1.xaml
    /// </summary>
    public partial class ChooseFileWiz1 : Page
    {
        public ChooseFileWiz1()
        {
            InitializeComponent();
        }

        private void FileLocationTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = (TextBox)sender;
            // Selecting zero characters starting at Text.Length puts the caret after the last
            // character each time the text changes.
            textBox.Select(textBox.Text.Length, 0);
        }
    }

}
