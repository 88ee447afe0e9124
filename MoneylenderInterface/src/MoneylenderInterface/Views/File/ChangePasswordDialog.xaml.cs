using System.Windows;
using MoneylenderInterface.ViewModels.File;

namespace MoneylenderInterface.Views.File
{
    /// <summary>
    /// This is a small dialog that is used when a User is changing their password.
    /// </summary>
    public partial class ChangePasswordDialog
    {
        /// <summary>
        /// Simple constructor.
        /// </summary>
        public ChangePasswordDialog()
        {
            // Load our XAML and associated code file.
            InitializeComponent();
        }

        /// <summary>
        /// Fires when the "OK" button is clicked. All entered information is checked and
        /// validated. Once all that is done, the dialog closes with a true response.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Standard arguments.</param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Before closing the dialog we need to check if the user entered two equal values
            // to confirm the password. It does not make any sense to ask this verification in
            // parent context.
            if (NewPasswordPsw.Password != ConfirmPasswordPsw.Password) // Is it valid?
            {
                // The dialog stays open so the user can correct the entries; DialogResult is left
                // unset.
                Common.ShowError("Passwords don't match.");
                return; // ===>
            }

            // The passwords match, just need to close the dialog with the true response.
            var ddc = DataContext as ChangePasswordVM;
            // Without a ChangePasswordVM as DataContext the new password goes nowhere, yet the
            // dialog still closes with a true result.
            if (ddc != null)
            {
                ddc.NewPassword = NewPasswordPsw.Password;
            }

            // Setting DialogResult on a window shown with ShowDialog closes it and returns true to
            // the caller.
            DialogResult = true;
        }

        /// <summary>
        /// This is used to disable the password in this portfolio.
        /// </summary>
        private void ResetPasswordClicked(object sender, RoutedEventArgs e)
        {
            // Reset skips the match check on purpose, since removing the password needs no new
            // value.
            var ddc = DataContext as ChangePasswordVM;
            if (ddc != null)
            {
                // NoPassword tells the caller to remove the portfolio password; NewPassword is
                // left untouched here.
                ddc.NoPassword = true;
            }

            DialogResult = true;
        }

        /// <summary>
        /// "Cancel" was clicked, close the dialog with a false response.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Standard arguments.</param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e) =>
            // The window is canceled. Signal with negative.
            DialogResult = false;
    }
}
