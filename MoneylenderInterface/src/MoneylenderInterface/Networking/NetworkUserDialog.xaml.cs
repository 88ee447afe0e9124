/*
 * Builds a dialog for editing a network user's permissions and password. The constructor adds a
 * checkbox to PermissionsPanel for each non-zero UserPermissions value, tagged with that value.
 * When a NetworkUser becomes the DataContext, the boxes are checked from its flags. On OK, the
 * checked tags are combined into one flag set and written to the user. The password is also
 * written when one is typed or when the user's id is empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Evlatia; using Evlatia.ValueConverters;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Networking
{
    /// <summary>
    /// Interaction logic for NetworkUserDialog.xaml
    /// </summary>
    public partial class NetworkUserDialog 
    {
        public NetworkUserDialog()
        {
            InitializeComponent();

            var EnumConverter = new EnumDescriptionTypeConverter(typeof(UserPermissions));
            foreach (UserPermissions UP in Enum.GetValues(typeof(UserPermissions)))
            {
                // The zero value is skipped because HasFlag of zero is true for any set, so its
                // box would always load checked.
                if (UP != default)
                {
                    var CB = new CheckBox { Content = EnumConverter.ConvertToString(UP), Tag = UP };

                    PermissionsPanel.Children.Add(CB);
                }
            }

            DataContextChanged += OnDataContextChanged;
        }

        #region Event handlers
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(DataContext is NetworkUser User)) return;

            var Perms = User.GetPermissions();

            foreach (CheckBox CB in PermissionsPanel.Children)
            {
                // The Tag cast relies on every panel child being a checkbox tagged by the
                // constructor.
                CB.IsChecked = Perms.HasFlag((UserPermissions) CB.Tag);
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (PasswordBox.Password != ConfirmPasswordBox.Password)
            {
                // Returning here leaves the user unchanged and keeps the dialog open.
                Common.ShowError("Passwords don't match.");
                return;
            }

            var NUP = default(UserPermissions);

            foreach (CheckBox CB in PermissionsPanel.Children)
            {
                // For example, checked boxes tagged 1 and 4 combine to 5.
                if (CB.IsChecked == true) NUP |= (UserPermissions) CB.Tag;
            }

            var U = DataContext as NetworkUser;

            U.SetPermissions(NUP);

            // An existing user keeps the stored password when no new password is entered.
            if (!string.IsNullOrEmpty(PasswordBox.Password) || Guid.Empty.Equals(U.GetId()))
            {
                U.SetPasswordData(TextFunctions.Encode(PasswordBox.Password));
                U.SetPasswordHash(PasswordHasher.Hash(PasswordBox.Password));
            }

            // Setting DialogResult closes the dialog, and ShowDialog returns true.
            DialogResult = true;
        }

        private void SelectAll_MouseDown(object sender, MouseButtonEventArgs e)
        {
            foreach (CheckBox CB in PermissionsPanel.Children)
            {
                CB.IsChecked = true;
            }
        }

        private void SelectNone_MouseDown(object sender, MouseButtonEventArgs e)
        {
            foreach (CheckBox CB in PermissionsPanel.Children)
            {
                CB.IsChecked = false;
            }
        }
        #endregion
    }
}
