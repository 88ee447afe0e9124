using System.Windows;

namespace MoneylenderInterface.Networking
{
    /// <summary>
    /// Asks a network user for the login ID and password (LoginVM) of a network portfolio.
    /// </summary>
    public partial class LoginDialog : Window
    {
        public LoginDialog()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            ((LoginVM)DataContext).Password = PasswordInput.Password;
            DialogResult = true;
        }
    }

    public class LoginVM
    {
        public string LoginID { get; set; } = "";
        public string Password { get; set; } = "";
    }
}
