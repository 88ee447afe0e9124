/*
 * Window that copies the new view model's file-password permission onto the ManageNetwork
 * control's primary visibility each time its data context changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Networking
{
    /// <summary>
    /// Interaction logic for NetworkUsersDialog.xaml
    /// </summary>
    public partial class NetworkUsersDialog : Window
    {
        public NetworkUsersDialog()
        {
            InitializeComponent();
            // Hooked after InitializeComponent so ManageNetwork already exists when the handler
            // runs.
            this.DataContextChanged += (x, y) =>
            {
                ManageNetwork.IsPrimaryVisible = (y.NewValue as NetworkUsersVM).CanSetFilePasswordSettings;
            };
        }
    }
}
