using System;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.ViewModels.File;
using MoneylenderInterface.Views.File;

namespace MoneylenderInterface.Networking
{
    /// <summary>
    /// The network users of the portfolio: who may log in when it is shared on the network, each with
    /// a login, a password (kept as its hash) and permissions (NetworkUserDialog). On a portfolio file
    /// the Primary button sets the file's own password (ChangePasswordDialog).
    /// </summary>
    public class NetworkUsersVM : ViewModelBase
    {
        private readonly IPortfolioAccess data;
        private NetworkUser[] users;
        private NetworkUser selectedUser;
        private RelayCommand doSomething;

        public NetworkUsersVM(IPortfolioAccess data)
        {
            this.data = data;
            LoadUsers();
        }

        public NetworkUser[] Users { get => users; set => SetProperty(() => Users, ref users, value); }

        public NetworkUser SelectedUser
        {
            get => selectedUser;
            set
            {
                SetProperty(() => SelectedUser, ref selectedUser, value);
                OnPropertyChanged(() => HasSelection);
            }
        }

        public bool HasSelection => SelectedUser != null;

        /// <summary>
        /// Only a portfolio file on this computer has a password of its own.
        /// </summary>
        public bool CanSetFilePasswordSettings => data is FilePortfolio;

        public RelayCommand DoSomething => doSomething ?? (doSomething = new RelayCommand(choice =>
        {
            switch ((string)choice)
            {
                case "NetworkNew":
                    EditUser(new NetworkUser());
                    break;
                case "NetworkEdit":
                    if (HasSelection)
                    {
                        var copy = new NetworkUser();
                        Evlatia.Common.CopyProperties(SelectedUser, copy);
                        EditUser(copy);
                    }
                    break;
                case "NetworkDelete":
                    if (HasSelection && Common.QueryUser("Permanently delete the network user " + SelectedUser.LoginID + "?", "Confirm Delete"))
                    {
                        data.Delete(SelectedUser);
                        LoadUsers();
                    }
                    break;
                case "NetworkPrimary":
                    if (CanSetFilePasswordSettings)
                        ChangeFilePassword((FilePortfolio)data);
                    break;
            }
        }));

        private void LoadUsers()
        {
            Users = data.Read<NetworkUser>().OrderBy(user => user.LoginID).ToArray();
        }

        /// <summary>
        /// The dialog sets the permissions and, for a new user or a new password, the hash; a new
        /// user gets its ID when saved. A login that another user has is refused.
        /// </summary>
        private void EditUser(NetworkUser user)
        {
            if (Common.ShowDialog(() => new NetworkUserDialog(), user) != true)
                return;
            if (string.IsNullOrWhiteSpace(user.LoginID) || Users.Any(other => other.UserID != user.UserID && string.Equals(other.LoginID, user.LoginID, StringComparison.OrdinalIgnoreCase)))
            {
                Common.ShowError("Each network user needs a login ID of their own.");
                return;
            }
            if (user.UserID == Guid.Empty)
                user.UserID = Guid.NewGuid();
            data.Write(user);
            LoadUsers();
            SelectedUser = Users.FirstOrDefault(other => other.UserID == user.UserID);
        }

        /// <summary>
        /// The portfolio file is unlocked from now on by the new password, or by the standard one
        /// when it is to have none.
        /// </summary>
        internal static bool ChangeFilePassword(FilePortfolio portfolio)
        {
            var vm = new ChangePasswordVM();
            if (Common.ShowDialog(() => new ChangePasswordDialog(), vm) != true)
                return false;
            portfolio.ChangePassword(vm.NoPassword ? FilePortfolio.DefaultPassword : vm.NewPassword);
            return true;
        }
    }
}
