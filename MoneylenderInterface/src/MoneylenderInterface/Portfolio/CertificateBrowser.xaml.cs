/*
 * A WPF window lets the user pick a certificate from the current-user or local-machine certificate
 * store. Call records a subject to preselect and checks one of the two radio buttons; when that
 * changes the checked state, the button's Checked handler reloads the list from the matching store
 * and reselects the certificate with that subject. DoWork then reports the chosen store location
 * and the selected certificate, or null when nothing is selected.
 */
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;


namespace MoneylenderInterface.Portfolio
{
    /// <summary>
    ///     Interaction logic for CertificateBrowser.xaml
    /// </summary>
    public partial class CertificateBrowser : Window
    {
        // Fields
        private string _pdfPath;
        /// <summary>
        /// Compared against the raw certificate Subject, not against the list's display text that
        /// may include the friendly name.
        /// </summary>
        private string _selectedCertificateSubject;

        // Methods
        public CertificateBrowser()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A type of 2 selects the local machine store, and every other value selects the current
        /// user store.
        /// </summary>
        public void Call(byte type, string path, string selectedCertificateSubject)
        {
            this._pdfPath = path;
            this._selectedCertificateSubject = selectedCertificateSubject;

            if (type == 2)
            {
                this.LocalMachineRadioButton.IsChecked = true;
            }
            else
            {
                this.CurrentUserRadioButton.IsChecked = true;
            }
        }

        public X509Certificate DoWork(out StoreLocation storeLocation)
        {
            // Any checked state other than true, including null, maps to LocalMachine.
            storeLocation = CurrentUserRadioButton.IsChecked == true ? StoreLocation.CurrentUser : StoreLocation.LocalMachine;
            return CertificatesListView.SelectedItem == null
                ? (X509Certificate) null
                : (CertificatesListView.SelectedItem as CertificateListViewItem).Certificate as
                    X509Certificate;
        }

        private void LoadCertificates()
        {
            StoreLocation location = this.CurrentUserRadioButton.IsChecked == true
                ? StoreLocation.CurrentUser
                : StoreLocation.LocalMachine;
            X509Store store = new X509Store(location);
            store.Open(OpenFlags.ReadOnly);
            // BeginInit and EndInit bracket clearing and refilling the list so it is updated as
            // one batch.
            this.CertificatesListView.BeginInit();
            this.CertificatesListView.Items.Clear();
            CertificateListViewItem selectedItem = null;
            foreach (X509Certificate2 certificate in store.Certificates)
            {
                string subject = certificate.Subject;
                if (!string.IsNullOrWhiteSpace(certificate.FriendlyName))
                {
                    // For example, "CN=Example" with friendly name "Signing" is shown as
                    // "CN=Example (Signing)".
                    subject = subject + " (" + certificate.FriendlyName + ")";
                }
                CertificateListViewItem item = new CertificateListViewItem();
                item.Subject = subject;
                item.Certificate = certificate;
                CertificateListViewItem item2 = item;
                // If several certificates share the subject, the last one enumerated becomes the
                // selection.
                if (certificate.Subject == this._selectedCertificateSubject)
                {
                    selectedItem = item2;
                }
                this.CertificatesListView.Items.Add(item2);
            }
            // A null selection leaves nothing selected, so the OK button stays disabled.
            this.CertificatesListView.SelectedItem = selectedItem;
            this.CertificatesListView.EndInit();
        }

        private void CurrentUserRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.LoadCertificates();
        }

        private void CertificatesListView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            this.OKButton.IsEnabled = this.CertificatesListView.SelectedItem != null;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog.
            base.DialogResult = true;
        }

        private void LocalMachineRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.LoadCertificates();
        }
    }
}
