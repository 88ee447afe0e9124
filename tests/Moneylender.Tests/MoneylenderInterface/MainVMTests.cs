using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Moneylender.Tests.MoneylenderEntities3;
using Newtonsoft.Json.Linq;
using Xunit;
using Common = global::MoneylenderInterface.Common;
using Limits = global::MoneylenderEntities3.Common.Limits;
using MainVM = global::MoneylenderInterface.MainVM;
using ProgramSettings = global::MoneylenderInterface.ProgramSettings;

namespace Moneylender.Tests.MoneylenderInterface
{
    /// <summary>
    /// The main view model as the program starts it, without its window: the user's settings in a test
    /// folder, the messages it would show kept, and the licence and update checks against the refusing
    /// activation stand-in.
    /// </summary>
    [Collection("Portfolio files")]
    public sealed class MainVMTests : IDisposable
    {
        readonly PortfolioFiles files = new PortfolioFiles();
        readonly ActivationServer.ActivationServer activation = new ActivationServer.ActivationServer(FreePort());
        readonly List<string> shown = new List<string>();

        public MainVMTests()
        {
            ProgramSettings.FilePath = files.PathOf("Settings.xml");
            var settings = Common.Settings;
            settings.AutoOpenLastFile = true;
            settings.LastPortfolio = "";
            settings.BackupEnabled = true;
            settings.BackupFolder = files.PathOf("backups");
            settings.BackupCount = 3;
            Common.Prompt = (text, caption, askYesNo) => { shown.Add(text); return false; };
            Environment.SetEnvironmentVariable("NYX_ACTIVATION_SERVER", activation.Url);
        }

        /// <summary>
        /// No window and no message loop here, so the demo portfolio is not opened after the start.
        /// </summary>
        static MainVM Start()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            return new MainVM();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("NYX_ACTIVATION_SERVER", null);
            activation.Dispose();
            files.Dispose();
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void WhenTheLicenceCheckRefusesTheProgramRunsAsADemo()
        {
            Limits.SetDemoMode(false);
            Common.IsLicensed = true;

            var vm = Start();

            Assert.False(Common.IsLicensed);
            Assert.True(Limits.DemoMode);
            Assert.Equal(Limits.DemoPaymentsPerLoan, Limits.PaymentsPerLoan);
            Assert.Contains(shown, text => text.StartsWith("When running as a demo") || text.StartsWith("Moneylender was unable to create a serial number"));
            Assert.False(vm.IsNewerVersionAvailable);
        }

        [Fact]
        public void AScheduledBackupIsATimedCopyAndOnlyTheNewestAreKept()
        {
            var vm = Start();
            var portfolio = files.Open("Loans.mlp3");
            portfolio.Write(new Borrower { BorrowerID = Guid.NewGuid(), LastName = "Lee" });
            vm.data = portfolio;
            vm.IsFilePortfolioConnected = true;
            string backups = Common.Settings.BackupFolder;
            Directory.CreateDirectory(backups);
            var older = new[] { "Loans-20230105080000.mlp3", "Loans-20210105080000.mlp3", "Loans-20240105080000.mlp3", "Loans-20220105080000.mlp3" };
            foreach (string name in older)
                File.WriteAllText(Path.Combine(backups, name), "an older backup");
            File.WriteAllText(Path.Combine(backups, "Other-20200105080000.mlp3"), "another portfolio's backup");

            DateTime before = DateTime.Now.AddSeconds(-1);
            vm.BackupNotifier.DoSomething.Execute("backup");

            var kept = Directory.GetFiles(backups, "Loans-*.mlp3").Select(Path.GetFileName).OrderBy(name => name).ToArray();
            Assert.Equal(3, kept.Length);
            Assert.Equal("Loans-20230105080000.mlp3", kept[0]);
            Assert.Equal("Loans-20240105080000.mlp3", kept[1]);
            Assert.Matches(@"^Loans-\d{14}\.mlp3$", kept[2]);
            Assert.InRange(DateTime.ParseExact(kept[2].Substring(6, 14), "yyyyMMddHHmmss", null), before.AddSeconds(-1), DateTime.Now);
            Assert.True(File.Exists(Path.Combine(backups, "Other-20200105080000.mlp3")));
            Assert.False(portfolio.IsModified());
            Assert.Equal("AutoBackup Enabled", vm.BackupNotifier.MainLabel);

            // Nothing changed since: no copy is made, and that is no failure.
            vm.BackupNotifier.DoSomething.Execute("backup");
            Assert.Equal(3, Directory.GetFiles(backups, "Loans-*.mlp3").Length);
            Assert.Contains("Backup skipped because portfolio was unmodified.", vm.BackupNotifier.ToolTip);

            // Backups turned off in the settings: the timer stops.
            Common.Settings.BackupEnabled = false;
            Common.Settings.Save();
            Assert.Equal("Backups Disabled", vm.BackupNotifier.MainLabel);
            Assert.False(((System.Timers.Timer)vm.BackupNotifier.GetType().GetField("BackupTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vm.BackupNotifier)).Enabled);
            vm.IsFilePortfolioConnected = false;
            vm.data = null;
        }

        [Fact]
        public void TheLastPortfolioIsAFileOrANetworkHostAndPort()
        {
            var vm = Start();
            shown.Clear();
            string missing = files.PathOf("gone.mlp3");
            foreach (string entry in new[] { "#net#localhost", "#net#localhost:port", missing })
            {
                Common.Settings.LastPortfolio = entry;
                vm.Startup();
                Assert.Empty(shown);
                Assert.Equal(entry, Common.Settings.LastPortfolio);
            }

            // host:port is tried as a network portfolio; nothing answers on that port.
            Common.Settings.LastPortfolio = "#net#127.0.0.1:" + FreePort();
            vm.Startup();
            Assert.Equal(new[] { "Unable to detect a valid Moneylender Portfolio at the specified location.  Check the host and port and try again." }, shown);
        }

        [Fact]
        public void TheLoanListShowsTheLoansOfTheChosenStatusesThatHoldTheSearchWords()
        {
            var vm = Start();
            var portfolio = files.Open("List.mlp3");
            var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending" };
            portfolio.Write(lender);
            var smith = new Borrower { BorrowerID = Guid.NewGuid(), FirstName = "Ann", LastName = "Smith" };
            var jones = new Borrower { BorrowerID = Guid.NewGuid(), FirstName = "Bob", LastName = "Jones" };
            portfolio.Write(smith);
            portfolio.Write(jones);
            var open = PortfolioFiles.AddLoan(portfolio, smith, lender, "100");
            var paid = PortfolioFiles.AddLoan(portfolio, smith, lender, "101");
            var application = PortfolioFiles.AddLoan(portfolio, jones, lender, "102");
            paid.Closed = LoanClosedStatuses.Satisfied;
            portfolio.Write(paid);
            application.Closed = LoanClosedStatuses.Application;
            portfolio.Write(application);

            // What opening a portfolio does for the list (MainVM.SetData, which needs the window).
            vm.data = portfolio;
            foreach (string column in Common.Settings.Columns.Concat(new[] { "LoanAccountNumber" }))
                portfolio.PortfolioSettings.FlagColumn(column);
            Common.currentSettings = portfolio.PortfolioSettings;
            vm.ListVM = new global::Moneylender3.Admin.DataModel(portfolio);

            vm.ShowClosed = true;
            Assert.Equal(new[] { open.LoanID, paid.LoanID, application.LoanID }, Listed(vm));
            Assert.Equal("3 Visible / 3 Loans on File", vm.StatusText);

            vm.ShowClosed = false;
            Assert.Equal(new[] { open.LoanID, application.LoanID }, Listed(vm));

            vm.ShowApplications = false;
            Assert.Equal(new[] { open.LoanID }, Listed(vm));

            vm.ShowClosed = true;
            vm.ShowApplications = true;
            vm.SearchText = "smith";
            Assert.Equal(new[] { open.LoanID, paid.LoanID }, Listed(vm));
            vm.SearchText = "Smith 101";
            Assert.Equal(new[] { paid.LoanID }, Listed(vm));
            Assert.Equal("1 Visible / 3 Loans on File", vm.StatusText);
            vm.data = null;
        }

        [Fact]
        public void AHostedPortfolioAnswersItsApiAndLogsTheRequestsInTheDefaultFolder()
        {
            var vm = Start();
            Common.Settings.DefaultFolder = files.PathOf("portfolios");
            var portfolio = files.Open("Hosted.mlp3");
            var settings = portfolio.PortfolioSettings;
            settings.NetworkPort = 0;
            settings.EnableApiAccess = true;
            settings.ApiPort = FreePort();
            portfolio.PortfolioSettings = settings;
            portfolio.Write(new NetworkUser { UserID = Guid.NewGuid(), LoginID = "robot", PassHash = PasswordHasher.Hash("gears"), Permissions = UserPermissions.ApiLogin | UserPermissions.ApiRead });
            vm.data = portfolio;

            vm.OpenNetwork();
            try
            {
                var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + settings.ApiPort + "/login?user=robot&password=gears");
                request.Timeout = 15000;
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    Assert.True(JObject.Parse(reader.ReadToEnd()).Value<bool>("success"));
                string log = Path.Combine(files.PathOf("portfolios"), "Access Logs", "Moneylender API Access Log " + DateTime.Today.ToString("yyyy-MM-dd") + ".log");
                Assert.Contains("robot", File.ReadAllText(log));
            }
            finally
            {
                ((NetworkListener)typeof(MainVM).GetField("_networkListener", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vm)).Stop();
                vm.data = null;
            }
        }

        static Guid[] Listed(MainVM vm) => vm.ListVM.VisibleLoans.Select(row => row.LoanID).ToArray();
    }
}
