using System;
using System.Linq;
using System.Threading;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Xunit;

namespace Moneylender.Tests.MoneylenderEntities3
{
    /// <summary>
    /// A portfolio file hosted by NetworkListener on 127.0.0.1 and opened by NetworkPortfolioClient.
    /// </summary>
    [Collection("Portfolio files")]
    public class NetworkPortfolioTests : IDisposable
    {
        private const UserPermissions Clerk = UserPermissions.Login | UserPermissions.ViewLoans | UserPermissions.EditLoans;

        private readonly PortfolioFiles files = new PortfolioFiles();
        private readonly FilePortfolio portfolio;
        private readonly NetworkListener host;

        public NetworkPortfolioTests()
        {
            portfolio = files.Open("hosted.mlp3");
            var settings = portfolio.PortfolioSettings;
            settings.NetworkPort = 0;
            settings.AnonymousPermission = UserPermissions.None;
            portfolio.PortfolioSettings = settings;
            AddUser("ann", "apple", Clerk | UserPermissions.DeleteLoans);
            AddUser("bob", "banana", Clerk);
            host = new NetworkListener(portfolio);
            host.Start();
        }

        public void Dispose()
        {
            host.Stop();
            portfolio.Close();
            files.Dispose();
        }

        private void AddUser(string login, string password, UserPermissions permissions)
        {
            portfolio.Write(new NetworkUser { UserID = Guid.NewGuid(), LoginID = login, UserName = login, PassHash = PasswordHasher.Hash(password), Permissions = permissions });
        }

        private NetworkPortfolioClient Connect(string login, string password)
        {
            var client = new NetworkPortfolioClient();
            Assert.True(client.TestConnection("127.0.0.1", host.Port));
            Assert.True(client.TryToLogIn(login, password, out Guid session));
            client.ConfirmClientSession(session);
            return client;
        }

        [Fact]
        public void AClientOpensTheHostedPortfolioWithANetworkUsersPasswordOnly()
        {
            var client = new NetworkPortfolioClient();
            try
            {
                Assert.True(client.TestConnection("127.0.0.1", host.Port));
                Assert.Equal(Common.Version, client.HostVersion);
                Assert.False(client.TryToLogIn("ann", "pear", out Guid session));
                Assert.Equal(Guid.Empty, session);
                Assert.False(client.TryToLogIn("", "", out session));
                Assert.True(client.TryToLogIn("ann", "apple", out session));
                client.ConfirmClientSession(session);
                Assert.Equal(PortfolioConnectionStates.Open, client.ConnectionState);
                Assert.Equal(Clerk | UserPermissions.DeleteLoans, client.CurrentPermissions);
                Assert.Equal(PortfolioTypes.Network, client.PortfolioType);
                Assert.Equal("127.0.0.1:" + host.Port, client.ToString());
                Assert.Equal(2, client.Count<NetworkUser>());
            }
            finally
            {
                client.Close();
            }
        }

        [Fact]
        public void ALoanIsWrittenReadAndDeletedThroughOneClientAndAnnouncedToTheOther()
        {
            var ann = Connect("ann", "apple");
            var bob = Connect("bob", "banana");
            try
            {
                var added = new ManualResetEventSlim();
                var deleted = new ManualResetEventSlim();
                Guid announced = Guid.Empty;
                bob.LoanAdded += id => { announced = id; added.Set(); };
                bob.LoanDeleted += id => { if (id == announced) deleted.Set(); };

                var borrower = new Borrower { BorrowerID = Guid.NewGuid(), LastName = "Lee" };
                var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending" };
                ann.Write(borrower);
                ann.Write(lender);
                var loan = PortfolioFiles.AddLoan(ann, borrower, lender, "N-1");
                ann.NoteNewLoan(loan.LoanID);
                Assert.True(added.Wait(10000));
                Assert.Equal(loan.LoanID, announced);

                Assert.Equal("N-1", bob.Read<Loan>(loan.LoanID).AccountNumber);
                Assert.Equal("N-1", portfolio.Read<Loan>(loan.LoanID).AccountNumber);
                Assert.Equal(loan.LoanID, bob.Matches<LoanBorrowerSetting>(s => s.BorrowerID == borrower.BorrowerID).Single().LoanID);
                Assert.Equal("Lee", bob.GetDetails(loan.LoanID).ServicingBorrower.LastName);

                ann.SetCustomValue(RecordID.Loan, loan.LoanID, "Branch", "North");
                ann.saveBinary(loan.LoanID, RecordID.Loan, "Scan", new byte[] { 1, 2, 3 });
                Assert.Equal("North", bob.GetCustomValue(RecordID.Loan, loan.LoanID, "Branch"));
                Assert.Equal(new byte[] { 1, 2, 3 }, bob.readBinary(loan.LoanID, RecordID.Loan, "Scan"));

                ann.deleteLoan(loan.LoanID);
                Assert.True(deleted.Wait(10000));
                Assert.Null(portfolio.Read<Loan>(loan.LoanID));
                Assert.Null(bob.Read<Loan>(loan.LoanID));
            }
            finally
            {
                ann.Close();
                bob.Close();
            }
        }

        [Fact]
        public void AUserWithoutThePermissionIsRefusedTheOperation()
        {
            var bob = Connect("bob", "banana");
            try
            {
                var loan = new Loan { LoanID = Guid.NewGuid(), AccountNumber = "K-1" };
                bob.Write(loan);
                bob.deleteLoan(loan.LoanID);
                var settings = bob.PortfolioSettings;
                settings.GracePeriod = 3;
                bob.PortfolioSettings = settings;

                // The portfolio task answers in order, so the account number comes after both.
                Assert.Equal("000101", bob.nextAccountNumber());
                Assert.NotNull(portfolio.Read<Loan>(loan.LoanID));
                Assert.Equal(10, portfolio.PortfolioSettings.GracePeriod);
            }
            finally
            {
                bob.Close();
            }
        }

        [Fact]
        public void ALoanIsCopiedByTheHostAndOutOfItIntoAnotherPortfolio()
        {
            var ann = Connect("ann", "apple");
            var local = files.Open("local.mlp3");
            try
            {
                var borrower = new Borrower { BorrowerID = Guid.NewGuid(), LastName = "Lee" };
                var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending" };
                portfolio.Write(borrower);
                portfolio.Write(lender);
                var loan = PortfolioFiles.AddLoan(portfolio, borrower, lender, "C-1");
                portfolio.saveBinary(loan.LoanID, RecordID.Loan, "Scan", new byte[] { 7, 8 });

                Guid copy = ann.copyLoan(loan.LoanID);
                Assert.NotEqual(loan.LoanID, copy);
                Assert.Equal("C-1", portfolio.Read<Loan>(copy).AccountNumber);

                Assert.Equal(loan.LoanID, ann.copyLoan(loan.LoanID, local, true));
                Assert.Equal("C-1", local.Read<Loan>(loan.LoanID).AccountNumber);
                Assert.Equal("Lee", local.GetDetails(loan.LoanID).ServicingBorrower.LastName);
                Assert.Equal(new byte[] { 7, 8 }, local.readBinary(loan.LoanID, RecordID.Loan, "Scan"));
            }
            finally
            {
                local.Close();
                ann.Close();
            }
        }

        [Fact]
        public void ADemoHostKeepsItsPaymentLimitForNetworkClients()
        {
            Common.Limits.SetDemoMode(true);
            var ann = Connect("ann", "apple");
            try
            {
                var loanID = Guid.NewGuid();
                for (int i = 0; i < 4; i++)
                    ann.Write(new Payment { LoanID = loanID, Amount = 100 });
                Assert.Equal(3, portfolio.Matches<Payment>(p => p.LoanID == loanID).Length);
            }
            finally
            {
                ann.Close();
            }
        }

        [Fact]
        public void SettingsSentToAHostReachItsPortfolioOnly()
        {
            var other = files.Open("other.mlp3");
            try
            {
                var changed = new Preferences { GracePeriod = 3 };
                var task = new PortfolioTask(portfolio, Guid.NewGuid(), UserPermissions.PortfolioSettings);
                task.ServerHandleData(new byte[] { 1 }.Concat(changed.Serialize()).ToArray());

                Assert.Equal(3, portfolio.PortfolioSettings.GracePeriod);
                Assert.Equal(10, other.PortfolioSettings.GracePeriod);
            }
            finally
            {
                other.Close();
            }
        }
    }
}
