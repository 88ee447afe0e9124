using System.Windows;

namespace MoneylenderInterface.Views.File
{
    /// <summary>
    /// Asks for a portfolio's password; OK puts it into the PasswordPanel that is the DataContext.
    /// </summary>
    public partial class PasswordDialog : Window
    {
        public PasswordDialog()
        {
            InitializeComponent();
            Loaded += (sender, e) => PasswordInput.Focus();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            ((PasswordPanel)DataContext).Password = PasswordInput.Password;
            DialogResult = true;
        }
    }

    /// <summary>
    /// The password typed into a PasswordDialog.
    /// </summary>
    public class PasswordPanel
    {
        public string Password { get; set; } = "";
    }
}
