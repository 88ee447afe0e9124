/*
 * Dialog for activating a license through a LicenseManager supplied as its DataContext. When the
 * DataContext is set, the window keeps the manager and subscribes to its LicenseActivated event,
 * which closes the dialog. Each key released in the password box copies the password into the
 * manager. The hyperlink opens a store page, or copies the address to the clipboard if no browser
 * can be launched.
 */
using System.Windows;
using Evlatia;
using System.Windows.Input;
using System.Windows.Controls;
using System.Diagnostics;

namespace NyxLicensing
{
    public partial class ActivateWindow : Window
    {
        private LicenseManager _licenseManager;

        public ActivateWindow()
        {
            InitializeComponent();

            DataContextChanged += new DependencyPropertyChangedEventHandler(ActivateWindow_DataContextChanged);
        }

        void ActivateWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _licenseManager = DataContext as LicenseManager;
            _licenseManager.LicenseActivated += new System.EventHandler(license_LicenseActivated);
        }

        void license_LicenseActivated(object sender, System.EventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and hands true back to
            // the caller.
            this.DialogResult = true;
        }

        private void PasswordBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Skips keystrokes that arrive before any LicenseManager has been assigned.
            if (_licenseManager != null)
            {
                _licenseManager.Password = ((PasswordBox)sender).Password;
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("https://store.example");
            }
            catch
            {
                Clipboard.SetText("https://store.example");
                MessageBox.Show("No browser set as default.  The requested URL was copied to the clipboard.  Choose a default browser, or open a browser and press Ctrl-V in the address bar to visit the requested page.");
            }
        }
    }
}
