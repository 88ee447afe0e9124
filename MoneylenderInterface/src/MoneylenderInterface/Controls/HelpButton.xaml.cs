/*
 * Code-behind for a button control that opens a help page for its Topic when clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls
{
    /// <summary>
    /// Interaction logic for HelpButton.xaml
    /// </summary>
    public partial class HelpButton : UserControl
    {
        public string Topic { get; set; }
        public HelpButton()
        {
            this.InitializeComponent();
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // Topic is concatenated into the query string, and a null Topic gives an empty topic
            // parameter.
            Common.OpenUrl("http://help.example/help3/FindTopic.aspx?topic=" + this.Topic);
        }
    }
}
