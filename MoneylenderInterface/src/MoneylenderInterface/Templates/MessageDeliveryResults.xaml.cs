/*
 * WPF window code-behind; its constructor only loads the XAML-defined layout.
 */
using System.Windows;

namespace MoneylenderInterface.Templates
{
    public partial class MessageDeliveryResults : Window
    {
        public MessageDeliveryResults()
        {
            InitializeComponent();
        }
    }
}
