using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Evlatia.Scheduling;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Moneylender.Tests.MoneylenderEntities3;
using Xunit;
using BackplaneAmortized = global::MoneylenderInterface.NewLoan.BackplaneAmortized;
using Common = global::MoneylenderInterface.Common;
using ChangePasswordVM = global::MoneylenderInterface.ViewModels.File.ChangePasswordVM;
using CustomFieldDataAggregatorVM = global::MoneylenderInterface.Views.Tools.CustomFieldDataAggregatorVM;
using CustomValuesVM = global::MoneylenderInterface.Controls.CustomValuesVM;
using BorrowerWizardVM = global::MoneylenderInterface.ViewModels.Wizards.BorrowerWizard.BorrowerWizardVM;
using ManageBorrowersVM = global::MoneylenderInterface.ViewModels.OtherRecords.ManageBorrowersVM;
using PortfolioSettingsVM = global::MoneylenderInterface.Portfolio.PortfolioSettingsVM;
using LoanPickerVM = global::MoneylenderInterface.LoanRecords.LoanPickerVM;
using InterestScheduleSelection = global::MoneylenderInterface.NewLoan.InterestScheduleSelection;
using Limits = global::MoneylenderEntities3.Common.Limits;
using MainVM = global::MoneylenderInterface.MainVM;
using NetworkUsersVM = global::MoneylenderInterface.Networking.NetworkUsersVM;
using ProgramSettings = global::MoneylenderInterface.ProgramSettings;
using PurchaseWithDownPaymentVM = global::MoneylenderInterface.Inventory.PurchaseWithDownPaymentVM;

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
            vm.IsPortfolioConnected = true;
            Common.currentSettings = portfolio.PortfolioSettings;
            foreach (string column in Common.Settings.Columns.Concat(new[] { "LoanAccountNumber" }))
                portfolio.PortfolioSettings.FlagColumn(column);
            vm.ListVM = new global::Moneylender3.Admin.DataModel(portfolio);
            return vm;
        }

        /// <summary>
        /// The list follows recalculations through the window's dispatcher, which is not here: a test
        /// that recalculates loans lets the list go.
        /// </summary>
        static void WithoutList(MainVM vm)
        {
            vm.ListVM = new global::Moneylender3.Admin.DataModel();
        }

        static Loan NewLoan(IPortfolioAccess portfolio, out Borrower borrower, out Lender lender)
        {
            lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending", PayableTo = "First Lending" };
            borrower = new Borrower { BorrowerID = Guid.NewGuid(), FirstName = "Ann", LastName = "Lee" };
            portfolio.Write(lender);
            portfolio.Write(borrower);
            var loan = PortfolioFiles.AddLoan(portfolio, borrower, lender, "A-1");
            portfolio.Write(new LoanPrincipalSetting { LoanID = loan.LoanID, PrincipalAmount = 10000, DatePaid = loan.OriginationDate, ShouldDisburse = true });
            return loan;
        }

        /// <summary>
        /// 10,000 lent on Jan 15 2024 at the rate, interest monthly, and its first two payments of
        /// 300 (a demo portfolio takes three at most).
        /// </summary>
        static Loan MonthlyLoan(IPortfolioAccess portfolio, LoanInterestSetting rate)
        {
            var from = new DateTime(2024, 1, 15);
            var loan = new Loan { LoanID = Guid.NewGuid(), AccountNumber = "V-" + portfolio.Count<Loan>(), LoanType = LoanType.Amortized, OriginationDate = from, DailyInterestModifier = DailyInterestModifier.Days365 };
            portfolio.Write(loan);
            portfolio.Write(new LoanPrincipalSetting { LoanID = loan.LoanID, PrincipalAmount = 10000, DatePaid = from });
            rate.LoanID = loan.LoanID;
            rate.InterestType = LoanInterestTypes.AnnualRate;
            rate.ScheduleType = ScheduleTypes.Monthly;
            rate.FirstInstance = from;
            portfolio.Write(rate);
            portfolio.Write(new LoanPaymentSetting { LoanID = loan.LoanID, PaymentAmount = 300, PaymentMode = PaymentMode.FixedAmount, ScheduleType = ScheduleTypes.Monthly, FirstInstance = from.AddMonths(1), NoEnd = ScheduleEndTypes.OccurrenceCount, OccurrenceCount = 12 });
            for (int month = 1; month <= 2; month++)
                portfolio.Write(new Payment { LoanID = loan.LoanID, PaymentDate = from.AddMonths(month), Amount = 300, PaymentType = PaymentTypes.Regular });
            portfolio.calculateLoan(loan.LoanID);
            return loan;
        }

        static double[] InterestPaid(IPortfolioAccess portfolio, Loan loan)
        {
            return portfolio.Matches<Payment>(p => p.LoanID == loan.LoanID).OrderBy(p => p.PaymentDate).Select(p => Math.Round(p.Interest, 2)).ToArray();
        }

        [Fact]
        public void APrimeRateChangedInTheIndexManagerRecalculatesTheLoansThatFollowTheIndex()
        {
            var portfolio = files.Open("prime.mlp3");
            var prime = new PrimeIndex { IndexName = "Prime", RateCode = "WSJ" };
            portfolio.Write(prime);
            portfolio.Write(new PrimeRate { PrimeIndexID = prime.PrimeIndexID, EffectiveDate = new DateTime(2024, 1, 1), Rate = 5 });
            // One point over prime, and a loan at a fixed 6 %.
            var variable = MonthlyLoan(portfolio, new LoanInterestSetting { VariableRate = true, PrimeIndexID = prime.PrimeIndexID, Rate = 1 });
            var fixedRate = MonthlyLoan(portfolio, new LoanInterestSetting { Rate = 6 });
            Assert.Equal(new[] { 50.0, 48.75 }, InterestPaid(portfolio, variable));
            var fixedBefore = InterestPaid(portfolio, fixedRate);
            var vm = StartProgram(portfolio);
            WithoutList(vm);

            // In the index manager: the index's one rate, edited from 5 % to 9 %.
            Answer(edited =>
            {
                if (edited is PrimeRateViewModel indexes)
                {
                    indexes.SelectedIndex = indexes.PrimeIndexes.Single();
                    indexes.SelectedRate = indexes.PrimeRates.Single();
                    indexes.DoSomething.Execute("RateEdit");
                    Assert.Equal(new DateTime(2024, 1, 1), indexes.IndexEdits[prime.PrimeIndexID]);
                    return false;
                }
                ((PrimeRate)edited).Rate = 9;
                return true;
            });
            vm.RecordsMenuChoice.Execute("ManageRateIndexes");

            Assert.Equal(9, portfolio.Read<PrimeRate>().Single().Rate);
            Assert.Equal(new[] { 83.33, 81.52 }, InterestPaid(portfolio, variable));
            Assert.Equal(fixedBefore, InterestPaid(portfolio, fixedRate));
            vm.data = null;
        }

        [Fact]
        public void InventoryItemsAreSoldIntoANewLoanWithTheirDownPayment()
        {
            var portfolio = files.Open("inventory.mlp3");
            NewLoan(portfolio, out Borrower borrower, out Lender lender);
            var ring = new InventoryItem { Description = "Ring", TargetSalePrice = 1200, CostBasis = 500, DateAcquired = new DateTime(2024, 1, 2) };
            var watch = new InventoryItem { Description = "Watch", TargetSalePrice = 800, CostBasis = 300, DateAcquired = new DateTime(2024, 1, 3) };
            var vase = new InventoryItem { Description = "Vase", TargetSalePrice = 90, CostBasis = 20, DateAcquired = new DateTime(2024, 1, 4) };
            portfolio.Write(ring);
            portfolio.Write(watch);
            portfolio.Write(vase);
            var vm = StartProgram(portfolio);
            WithoutList(vm);
            DateTime opened = DateTime.Today;

            Answer(edited =>
            {
                switch (edited)
                {
                    case InventoryListViewModel inventory:
                        Assert.Equal(new[] { "Ring", "Vase", "Watch" }, inventory.InventoryItems.Select(i => i.Description));
                        Assert.Equal("Amortized Loan", inventory.NewLoanChoice.Name);
                        inventory.SelectedItems = inventory.InventoryItems.Where(i => i.Description != "Vase").ToList();
                        Assert.True(inventory.CanSell);
                        Assert.False(inventory.CanApplyExisting);
                        inventory.DoSomething.Execute("CreateLoan");
                        // Sold items go after those still in stock.
                        Assert.Equal(new[] { "Vase", "Ring", "Watch" }, inventory.InventoryItems.Select(i => i.Description));
                        return false;
                    case PurchaseWithDownPaymentVM sale:
                        Assert.Equal("Ring and 1 more", sale.Description);
                        Assert.Equal(2000, sale.SalePrice);
                        sale.DownPayment = 250;
                        Assert.Equal(1750, sale.Financing);
                        return true;
                    case BackplaneAmortized wizard:
                        Assert.Equal(1750, wizard.PrincipalAmount);
                        wizard.AccountNumber = "INV-1";
                        wizard.SelectedBorrower = borrower;
                        wizard.SelectedLender = lender;
                        wizard.OpenDate = opened;
                        wizard.InterestRate = 10;
                        wizard.ScheduleSelection = InterestScheduleSelection.Payment;
                        wizard.InterestStart = opened;
                        wizard.PaymentCount = 6;
                        wizard.FirstPayment = opened.AddMonths(1);
                        wizard._RefreshPaymentAmounts();
                        wizard.DoSomething.Execute("regularPayment");
                        return true;
                }
                throw new InvalidOperationException("No dialog expected for " + edited);
            });
            vm.RecordsMenuChoice.Execute("ManageInventory");

            var loan = portfolio.Matches<Loan>(l => l.AccountNumber == "INV-1").Single();
            var sold = portfolio.Read<InventoryItem>().Where(i => i.IsSold).OrderBy(i => i.Description).ToList();
            Assert.Equal(new[] { "Ring", "Watch" }, sold.Select(i => i.Description));
            Assert.All(sold, item => Assert.Equal(loan.LoanID, item.SoldUnderLoanID));
            Assert.All(sold, item => Assert.Equal(opened, item.DateSold));
            Assert.False(portfolio.Read<InventoryItem>(vase.InventoryItemID).IsSold);
            Assert.Equal("Ring; Watch", loan.Collateral);

            // The sale: 1750 financed and the 250 down payment as principal, paid on the day.
            var details = new LoanData(portfolio, loan.LoanID);
            Assert.Equal(new[] { 250d, 1750d }, details.Principal.Select(p => p.PrincipalAmount).OrderBy(a => a));
            var down = details.Payments.Single();
            Assert.Equal(250, down.Amount);
            Assert.Equal(opened, down.PaymentDate);
            var owner = details.LenderSettings.Single();
            Assert.Equal(800, owner.PurchasePrice);
            var note = portfolio.Matches<QuickNote>(n => n.LoanID == loan.LoanID).Single();
            Assert.Equal("Ring and 1 more sold from inventory.", note.Title);
            vm.data = null;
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

        [Fact]
        public void CustomFieldValuesSavedOnLoansAreGatheredWithTheirTotals()
        {
            var portfolio = files.Open("custom.mlp3");
            var settings = portfolio.PortfolioSettings;
            settings.CustomFields[RecordID.Loan] = new List<Preferences.CustomField>
            {
                new Preferences.CustomField { FieldName = "Dealer", DisplayHeight = 1 },
                new Preferences.CustomField { FieldName = "Rebate", DisplayHeight = 1 }
            };
            portfolio.PortfolioSettings = settings;
            var first = NewLoan(portfolio, out Borrower borrower, out Lender lender);
            var second = PortfolioFiles.AddLoan(portfolio, borrower, lender, "A-2");
            var vm = StartProgram(portfolio);
            foreach (var (loan, dealer, rebate) in new[] { (first, "Acme Motors", "125.50"), (second, "Best Cars", "74.50") })
            {
                var customs = new CustomValuesVM(portfolio, RecordID.Loan, loan.LoanID);
                Assert.Equal(new[] { "Dealer", "Rebate" }, customs.Values.Select(v => v.Label));
                customs.Values[0].Value = dealer;
                customs.Values[1].Value = rebate;
                customs.Save(loan.LoanID);
            }
            Assert.Equal("Best Cars", new CustomValuesVM(portfolio, RecordID.Loan, second.LoanID).Values[0].Value);

            portfolio.SetCustomValue(RecordID.Borrower, borrower.BorrowerID, "Employer", "Mill");

            CustomFieldDataAggregatorVM gathered = null;
            Answer(shown => { gathered = (CustomFieldDataAggregatorVM)shown; return false; });
            vm.ViewMenuChoice.Execute("CustomFieldData");

            var rows = gathered.Values.Rows.Cast<System.Data.DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
            Assert.Equal(new[] { "A-1|Acme Motors|125.50", "A-2|Best Cars|74.50", "Total||200" }, rows);
            gathered.SelectedRecordType = RecordID.Borrower;
            Assert.Equal("Ann Lee|Mill", string.Join("|", gathered.Values.Rows[0].ItemArray));
            vm.data = null;
        }

        [Fact]
        public void TheLoanPickerFindsALoanByEveryWordAndTheListShowsIt()
        {
            var portfolio = files.Open("picker.mlp3");
            NewLoan(portfolio, out Borrower lee, out Lender lender);
            var park = new Borrower { BorrowerID = Guid.NewGuid(), FirstName = "Bo", LastName = "Park", DayPhone = "555-0100" };
            portfolio.Write(park);
            var parks = PortfolioFiles.AddLoan(portfolio, park, lender, "B-7");
            var vm = StartProgram(portfolio);

            Answer(shown =>
            {
                var picker = (LoanPickerVM)shown;
                Assert.Equal(2, picker.VisibleLoans.Count);
                picker.SearchText = "park 0100";
                picker.SelectedLoan = picker.VisibleLoans.Single();
                picker.SearchText = "lee 0100";
                Assert.Empty(picker.VisibleLoans);
                return true;
            });
            vm.SearchCommand.Execute(null);

            Assert.Equal("B-7", vm.SearchText);
            Assert.True(vm.ShowClosed);
            Assert.Equal(parks.LoanID, vm.ListVM.VisibleLoans.Single().LoanID);
            vm.data = null;
        }

        [Fact]
        public void AQuickNoteReminderIsAddedToTheSelectedLoanAndLeavesTheListWhenDone()
        {
            var portfolio = files.Open("notes.mlp3");
            var loan = NewLoan(portfolio, out _, out _);
            var vm = StartProgram(portfolio);
            vm.ListVM.SelectedLoans.Add(new global::Moneylender3.Admin.Loan(portfolio.GetLoan(loan.LoanID)));
            string longText = new string('x', 300);

            Answer(shown =>
            {
                if (shown == vm)
                {
                    vm.QuickNoteCommand.Execute("NoteNew");
                    var note = vm.QuickNotes.Single();
                    Assert.Equal(loan.LoanID, note.LoanID);
                    vm.CurrentQuickNote = note;
                    vm.QuickNoteCommand.Execute("NoteEdit");
                    Assert.Empty(vm.QuickNotes);
                    return false;
                }
                var edit = (QuickNoteVM)shown;
                if (edit.Note.Reminder && edit.Note.Title == "")
                {
                    edit.Note.Title = "Call back";
                    edit.Note.Text = longText;
                }
                else
                {
                    // A demo portfolio keeps the first 250 characters of a note.
                    Assert.Equal(longText.Substring(0, 250), edit.Note.Text);
                    edit.Note.Reminder = false;
                }
                return true;
            });
            vm.ViewMenuChoice.Execute("QuickNotes");

            var saved = portfolio.Read<QuickNote>().Single();
            Assert.Equal("Call back", saved.Title);
            Assert.False(saved.Reminder);
            saved.RetrieveExtraBinaryData(portfolio);
            Assert.Equal(longText.Substring(0, 250), saved.Text);
            vm.data = null;
        }

        [Fact]
        public void BorrowersAreAddedThroughTheirWizardAndOnlyThoseOnNoLoanAreDeleted()
        {
            var portfolio = files.Open("borrowers.mlp3");
            NewLoan(portfolio, out Borrower lee, out _);
            var manager = new ManageBorrowersVM(portfolio);
            Answer(shown =>
            {
                var wizard = (BorrowerWizardVM)shown;
                wizard.Record.FirstName = "Bo";
                wizard.Record.LastName = "Park";
                return true;
            });
            manager.DoSomething.Execute("BorrowerNew");
            Assert.Equal(new[] { "Lee", "Park" }, manager.Records.Select(b => b.LastName));
            Assert.Equal("Park", manager.SelectedBorrower.LastName);

            manager.DoSomething.Execute("BorrowerDelete");
            Assert.Contains("Permanently delete Bo Park?", shown);
            Assert.Equal(new[] { "Lee" }, portfolio.Read<Borrower>().Select(b => b.LastName));
            manager.SelectedBorrower = manager.Records.Single();
            manager.DoSomething.Execute("BorrowerDelete");
            Assert.Single(portfolio.Read<Borrower>());
            Assert.Contains("Ann Lee is part of a loan and cannot be deleted.", shown);
        }

        [Fact]
        public void PortfolioSettingsEditedInTheirWindowAreSavedWithThePortfolio()
        {
            var portfolio = files.Open("settings.mlp3");
            var vm = StartProgram(portfolio);
            Answer(shown =>
            {
                var edit = (PortfolioSettingsVM)shown;
                Assert.DoesNotContain(DailyInterestModifier.Default, edit.InterestModifierChoices);
                edit.DoSomething.Execute("FeeNew");
                edit.FeeName = "Title search";
                edit.FeeAmount = 45;
                edit.DoSomething.Execute("FeeSave");
                edit.DoSomething.Execute("FeeNew");
                edit.FeeName = "Title search";
                edit.DoSomething.Execute("FeeSave");
                edit.DoSomething.Execute("CustomNew");
                edit.CustomFieldName = "Dealer";
                edit.DisplayHeight = 2;
                edit.DoSomething.Execute("CustomSave");
                edit.UseComma = true;
                edit.Settings.DefaultWizard = LoanWizards.Cash;
                return true;
            });
            vm.SettingsCommand.Execute("PortfolioSettings");
            Assert.Contains("There is already a fee with that name.  Enter a different name for this fee.", shown);
            vm.data = null;

            var reopened = files.Open("settings.mlp3");
            var saved = reopened.PortfolioSettings;
            Assert.Equal(45, saved.FeeSchedule["Title search"]);
            Assert.Single(saved.FeeSchedule);
            Assert.Equal("Dealer", saved.CustomFields[RecordID.Loan].Single().FieldName);
            Assert.Equal(2, saved.CustomFields[RecordID.Loan].Single().DisplayHeight);
            Assert.Equal(CurrencyAlignment.UseCommas, saved.CurrencyAlignment);
            Assert.Equal(LoanWizards.Cash, saved.DefaultWizard);
            reopened.Close();
        }
    }
}
