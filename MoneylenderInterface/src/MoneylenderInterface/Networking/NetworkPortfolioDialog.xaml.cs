using System.Windows;

namespace MoneylenderInterface.Networking
{
    /// <summary>
    /// Asks for the host and port of a portfolio shared over the network (NetworkPortfolioVM).
    /// </summary>
    public partial class NetworkPortfolioDialog : Window
    {
        public NetworkPortfolioDialog()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }

    /// <summary>
    /// Where a network portfolio is hosted.
    /// </summary>
    public class NetworkPortfolioVM
    {
        public string HostName { get; set; } = "";
        public int PortNumber { get; set; } = new Preferences().NetworkPort;
    }
}
