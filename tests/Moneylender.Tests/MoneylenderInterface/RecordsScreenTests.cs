using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Moneylender.Tests.MoneylenderEntities3;
using Xunit;
using Common = global::MoneylenderInterface.Common;
using ChangePasswordVM = global::MoneylenderInterface.ViewModels.File.ChangePasswordVM;
using Limits = global::MoneylenderEntities3.Common.Limits;
using MainVM = global::MoneylenderInterface.MainVM;
using NetworkUsersVM = global::MoneylenderInterface.Networking.NetworkUsersVM;
using ProgramSettings = global::MoneylenderInterface.ProgramSettings;

namespace Moneylender.Tests.MoneylenderInterface
{
    /// <summary>
    /// The Records menu's windows and the open portfolio's own windows through their view models, on
    /// portfolios made here, in demo mode as an unlicensed program runs. A dialog is answered by the
    /// test from what it edits; the messages shown are kept.
    /// </summary>
    [Collection("Portfolio files")]
    public sealed class RecordsScreenTests : IDisposable
    {
        readonly PortfolioFiles files = new PortfolioFiles();
        readonly List<string> shown = new List<string>();
        readonly Func<Func<object>, object, object, bool?> dialog = Common.Dialog;
        ActivationServer.ActivationServer activation;

        public RecordsScreenTests()
        {
            Limits.SetDemoMode(true);
            Common.Prompt = (text, caption, askYesNo) => { shown.Add(text); return true; };
        }

        public void Dispose()
        {
            Common.Dialog = dialog;
            if (activation != null)
            {
                Environment.SetEnvironmentVariable("NYX_ACTIVATION_SERVER", null);
                activation.Dispose();
            }
            files.Dispose();
        }

        /// <summary>
        /// Every dialog is answered by the handler given for the type of what it edits.
        /// </summary>
        void Answer(Func<object, bool> handler)
        {
            Common.Dialog = (create, dataContext, owner) => handler(dataContext);
        }

        /// <summary>
        /// The main view model as the program starts it (licence refused by the stand-in), without its window.
        /// </summary>
        MainVM StartProgram(IPortfolioAccess portfolio)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            activation = new ActivationServer.ActivationServer(port);
            Environment.SetEnvironmentVariable("NYX_ACTIVATION_SERVER", activation.Url);
            ProgramSettings.FilePath = files.PathOf("Settings.xml");
            Common.Settings.AutoOpenLastFile = false;
            SynchronizationContext.SetSynchronizationContext(null);
            var vm = new MainVM();
            Assert.True(Limits.DemoMode);
            vm.data = portfolio;
            Common.currentSettings = portfolio.PortfolioSettings;
            vm.ListVM = new global::Moneylender3.Admin.DataModel(portfolio);
            return vm;
        }

        [Fact]
        public void ANetworkUserIsAddedWithPermissionsAndTheHostLogsThemInByThem()
        {
            var portfolio = files.Open("hosted.mlp3");
            var settings = portfolio.PortfolioSettings;
            settings.NetworkPort = 0;
            settings.AnonymousPermission = UserPermissions.None;
            portfolio.PortfolioSettings = settings;
            var users = new NetworkUsersVM(portfolio);
            Assert.True(users.CanSetFilePasswordSettings);

            // What the user dialog does on OK: the permissions ticked and the password's hash.
            var permissions = UserPermissions.Login | UserPermissions.ViewLoans;
            Answer(edited =>
            {
                var user = (NetworkUser)edited;
                user.LoginID = "carol";
                user.UserName = "Carol";
                user.Permissions = permissions;
                user.PassHash = PasswordHasher.Hash("cherry");
                return true;
            });
            users.DoSomething.Execute("NetworkNew");
            var carol = Assert.Single(portfolio.Read<NetworkUser>());
            Assert.NotEqual(Guid.Empty, carol.UserID);
            Assert.Same(users.SelectedUser, users.Users.Single());

            // A second user under the same login is refused.
            users.DoSomething.Execute("NetworkNew");
            Assert.Single(portfolio.Read<NetworkUser>());
            Assert.Contains("Each network user needs a login ID of their own.", shown);

            var host = new NetworkListener(portfolio);
            host.Start();
            try
            {
                Assert.Equal(permissions, LogIn(host, "carol", "cherry"));
                Assert.Null(LogIn(host, "carol", "banana"));

                // Edited without the Login permission, the user is refused by the host.
                permissions = UserPermissions.ViewLoans;
                Answer(edited => { ((NetworkUser)edited).Permissions = permissions; return true; });
                users.DoSomething.Execute("NetworkEdit");
                Assert.Equal(UserPermissions.ViewLoans, portfolio.Read<NetworkUser>(carol.UserID).Permissions);
                Assert.Null(LogIn(host, "carol", "cherry"));
            }
            finally
            {
                host.Stop();
                portfolio.Close();
            }
        }

        /// <summary>
        /// The permissions the host gives the login, or null when it refuses it.
        /// </summary>
        static UserPermissions? LogIn(NetworkListener host, string login, string password)
        {
            var client = new NetworkPortfolioClient();
            try
            {
                Assert.True(client.TestConnection("127.0.0.1", host.Port));
                if (!client.TryToLogIn(login, password, out Guid session))
                    return null;
                client.ConfirmClientSession(session);
                return client.CurrentPermissions;
            }
            finally
            {
                client.Close();
            }
        }

        [Fact]
        public void ThePortfolioPasswordIsChangedAndTheFileReopensWithItAlone()
        {
            var portfolio = files.Open("locked.mlp3");
            var borrower = new Borrower { BorrowerID = Guid.NewGuid(), LastName = "Lee" };
            portfolio.Write(borrower);
            var vm = StartProgram(portfolio);

            Answer(edited => { ((ChangePasswordVM)edited).NewPassword = "s3cret"; return true; });
            vm.SettingsCommand.Execute("ChangePassword");
            Assert.Contains("The portfolio's password has been changed.", shown);
            vm.data = null;

            var reopened = new FilePortfolio();
            Assert.True(reopened.Open(files.PathOf("locked.mlp3")));
            Assert.False(reopened.OpenActualFileWithPassword(FilePortfolio.DefaultPassword));
            Assert.True(reopened.OpenActualFileWithPassword("s3cret"));
            Assert.Equal("Lee", reopened.Read<Borrower>(borrower.BorrowerID).LastName);

            // "No password" puts the standard one back.
            vm.data = reopened;
            Answer(edited => { ((ChangePasswordVM)edited).NoPassword = true; return true; });
            vm.SettingsCommand.Execute("ChangePassword");
            vm.data = null;
            files.Open("locked.mlp3").Close();
        }
    }
}
