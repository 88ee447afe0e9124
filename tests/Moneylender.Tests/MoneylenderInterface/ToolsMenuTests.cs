using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.Tools;
using Moneylender.Tests.MoneylenderEntities3;
using Xunit;
using Common = global::MoneylenderInterface.Common;
using Limits = global::MoneylenderEntities3.Common.Limits;
using LoanDetailsPanelVM = global::MoneylenderInterface.Controls.LoanDetailsPanelVM;
using MainVM = global::MoneylenderInterface.MainVM;
using ProgramSettings = global::MoneylenderInterface.ProgramSettings;

namespace Moneylender.Tests.MoneylenderInterface
{
    /// <summary>
    /// The Tools menu's choices as the main window sends them (ToolCommand), on a portfolio made here
    /// and shown in the loan list; the user answers Yes, and a test answers the dialogs.
    /// </summary>
    [Collection("Portfolio files")]
    public sealed class ToolsMenuTests : IDisposable
    {
        static readonly DateTime Jan1 = new DateTime(2024, 1, 1), Feb1 = new DateTime(2024, 2, 1), Mar1 = new DateTime(2024, 3, 1);
        readonly PortfolioFiles files = new PortfolioFiles();
        readonly ActivationServer.ActivationServer activation = new ActivationServer.ActivationServer(FreePort());
        readonly List<string> shown = new List<string>();
        readonly FilePortfolio portfolio;
        readonly Lender lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending" };
        readonly MainVM vm;

        public ToolsMenuTests()
        {
            ProgramSettings.FilePath = files.PathOf("Settings.xml");
            Common.Settings.LastPortfolio = "";
            Common.Prompt = (text, caption, askYesNo) => { shown.Add(text); return true; };
            Environment.SetEnvironmentVariable("NYX_ACTIVATION_SERVER", activation.Url);
            SynchronizationContext.SetSynchronizationContext(null);
            vm = new MainVM();
            // The window holds only the details panel's place.
            var window = (global::MoneylenderInterface.MainWindow)FormatterServices.GetUninitializedObject(typeof(global::MoneylenderInterface.MainWindow));
            window.LoanDetails = new System.Windows.Controls.ContentControl();
            vm.mainView = window;
            portfolio = files.Open("Menu.mlp3");
            portfolio.Write(lender);
        }

        public void Dispose()
        {
            AnswerDialogs(null);
            vm.data = null;
            portfolio.Close();
            Environment.SetEnvironmentVariable("NYX_ACTIVATION_SERVER", null);
            activation.Dispose();
            files.Dispose();
        }

        /// <summary>
        /// How the dialogs the program shows are answered (the WPF stand-in's Window.Answer).
        /// </summary>
        static void AnswerDialogs(Func<object, bool?> answer)
        {
            var field = Type.GetType("System.Windows.Window, PresentationFramework").GetField("Answer");
            field.SetValue(null, answer == null ? null : Delegate.CreateDelegate(field.FieldType, answer.Target, answer.Method));
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        Loan NewLoan(string account, Borrower borrower = null, DateTime? start = null)
        {
            borrower = borrower ?? new Borrower { BorrowerID = Guid.NewGuid(), LastName = "Borrower " + account };
            if (portfolio.Read<Borrower>(borrower.BorrowerID) == null)
                portfolio.Write(borrower);
            var loan = PortfolioFiles.AddLoan(portfolio, borrower, lender, account);
            loan.OriginationDate = start ?? Jan1;
            portfolio.Write(loan);
            portfolio.Write(new LoanPrincipalSetting { LoanPrincipalID = Guid.NewGuid(), LoanID = loan.LoanID, PrincipalAmount = 1000, DatePaid = loan.OriginationDate });
            return loan;
        }

        void Pay(Loan loan, DateTime date) => portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = date, Amount = 250, PaymentType = PaymentTypes.Regular });

        /// <summary>
        /// What opening the portfolio does for the list (MainVM.SetData needs the window), with
        /// every status shown.
        /// </summary>
        void Show()
        {
            vm.data = portfolio;
            foreach (string column in Common.Settings.Columns.Concat(new[] { "LoanAccountNumber" }))
                portfolio.PortfolioSettings.FlagColumn(column);
            Common.currentSettings = portfolio.PortfolioSettings;
            vm.ListVM = new global::Moneylender3.Admin.DataModel(portfolio);
            vm.ShowClosed = true;
        }

        /// <summary>
        /// These loans selected in a list that does not follow the portfolio (its redraw after a
        /// recalculation needs WPF's dispatcher).
        /// </summary>
        void Select(params Loan[] loans)
        {
            vm.data = portfolio;
            vm.ListVM = new global::Moneylender3.Admin.DataModel();
            foreach (var loan in loans)
                vm.ListVM.SelectedLoans.Add(new global::Moneylender3.Admin.Loan(portfolio.GetLoan(loan.LoanID)) { IsSelected = true });
            vm.ListVM.SelectedLoan = vm.ListVM.SelectedLoans.FirstOrDefault();
        }

        string[] Selected() => vm.ListVM.SelectedLoans.Select(row => portfolio.Read<Loan>(row.LoanID).AccountNumber).OrderBy(a => a).ToArray();

        [Fact]
        public void FileCloseLeavesTheDetailsPanelEmpty()
        {
            var loan = NewLoan("100");
            Select(loan);
            Assert.Equal(loan.LoanID, ((LoanDetailsPanelVM)vm.mainView.LoanDetails.DataContext).Loan.LoanID);

            vm.FileMenuChoice.Execute("FileClosePortfolio");

            Assert.False(((LoanDetailsPanelVM)vm.mainView.LoanDetails.DataContext).HasLoan);
            Assert.False(vm.IsOneLoanSelected);
        }

        [Fact]
        public void SelectingFromAListSelectsTheLoansOfTheListedAccountNumbers()
        {
            NewLoan("100"); NewLoan("101"); NewLoan("102");
            Show();
            var row = vm.ListVM.VisibleLoans[1];
            row.IsSelected = true;
            vm.ListVM.SelectedLoans.Add(row);
            AnswerDialogs(dialog =>
            {
                ((SelectFromListVM)dialog.GetType().GetProperty("DataContext").GetValue(dialog, null)).Text = " 100\r\n\r\n102 \r\n999";
                return true;
            });

            vm.ToolCommand.Execute("SelectFromList");

            Assert.Equal(new[] { "100", "102" }, Selected());
            Assert.All(vm.ListVM.VisibleLoans, row => Assert.Equal(row.IsSelected, vm.ListVM.SelectedLoans.Contains(row)));
        }

        [Fact]
        public void ThePaymentsOfTheFirstPaymentDateBecomePrepaidInterest()
        {
            var loan = NewLoan("200");
            Pay(loan, Feb1); Pay(loan, Feb1); Pay(loan, Mar1);
            Select(loan);

            vm.ToolCommand.Execute("SetAsPrepaidInterest");

            var types = portfolio.Matches<Payment>(p => p.LoanID == loan.LoanID).OrderBy(p => p.PaymentDate).Select(p => p.PaymentType).ToArray();
            Assert.Equal(new[] { PaymentTypes.PrepaidInterest, PaymentTypes.PrepaidInterest, PaymentTypes.Regular }, types);
        }

        [Fact]
        public void LateFeesAreCopiedFromOneLoanToTheSelectedOnes()
        {
            var source = NewLoan("300");
            var target = NewLoan("301");
            portfolio.Write(new LoanLateFeeSetting { LateFeeID = Guid.NewGuid(), LoanID = source.LoanID, FeeAmount = 30, FeeType = LateFeeTypes.FixedAmount, EffectiveDate = Jan1 });
            portfolio.Write(new LoanLateFeeSetting { LateFeeID = Guid.NewGuid(), LoanID = target.LoanID, FeeAmount = 5, EffectiveDate = Jan1 });
            Select(source);
            var copy = new BulkCopyLateFeesVM(vm) { ClearExisting = true };

            copy.DoSomething.Execute("GetFees");
            Assert.Equal("Ready to copy 1 late fee setting to other loans.", copy.LoadedFeesMessage);
            Select(target);
            copy.DoSomething.Execute("SetFees");

            var fee = Assert.Single(portfolio.Matches<LoanLateFeeSetting>(f => f.LoanID == target.LoanID));
            Assert.Equal(30, fee.FeeAmount);
            Assert.Single(portfolio.Matches<LoanLateFeeSetting>(f => f.LoanID == source.LoanID));
        }

        [Fact]
        public void OnlyTheNewestOpenLoanOfABorrowerWithOneLenderStaysOpen()
        {
            var borrower = new Borrower { BorrowerID = Guid.NewGuid(), LastName = "Lee" };
            var oldest = NewLoan("400", borrower, Jan1);
            var older = NewLoan("401", borrower, Feb1);
            var newest = NewLoan("402", borrower, Mar1);
            var alone = NewLoan("403");
            Pay(older, Mar1);
            Select();

            vm.ToolCommand.Execute("CloseFromSameBorrower");
            // The work runs in the background; the second loan is the last one it closes.
            for (int wait = 0; wait < 500 && portfolio.Read<Loan>(older.LoanID).Closed == LoanClosedStatuses.Open; wait++)
                Thread.Sleep(20);

            Assert.Equal(LoanClosedStatuses.Satisfied, portfolio.Read<Loan>(oldest.LoanID).Closed);
            var closed = portfolio.Read<Loan>(older.LoanID);
            Assert.Equal(LoanClosedStatuses.Satisfied, closed.Closed);
            Assert.Equal(Mar1, closed.ClosedDate);
            Assert.Equal(PaymentTypes.Payoff, portfolio.Matches<Payment>(p => p.LoanID == older.LoanID).Single().PaymentType);
            Assert.Equal(LoanClosedStatuses.Open, portfolio.Read<Loan>(newest.LoanID).Closed);
            Assert.Equal(LoanClosedStatuses.Open, portfolio.Read<Loan>(alone.LoanID).Closed);
        }

        [Fact]
        public void TheRecordsOfALoanThatIsGoneAreRemovedAndTheOthersKept()
        {
            var gone = NewLoan("500");
            var kept = NewLoan("501");
            Pay(gone, Feb1); Pay(kept, Feb1);
            portfolio.Delete(gone);
            Select();

            vm.ToolCommand.Execute("removeOrphans");

            Assert.Empty(portfolio.Matches<Payment>(p => p.LoanID == gone.LoanID));
            Assert.Empty(portfolio.Matches<LoanPaymentSetting>(p => p.LoanID == gone.LoanID));
            Assert.Empty(portfolio.Matches<LoanBorrowerSetting>(p => p.LoanID == gone.LoanID));
            Assert.Single(portfolio.Matches<Payment>(p => p.LoanID == kept.LoanID));
            Assert.Single(portfolio.Matches<LoanPaymentSetting>(p => p.LoanID == kept.LoanID));
        }

        [Fact]
        public void SampleDataStopsAtTheDemosPaymentLimit()
        {
            Limits.SetDemoMode(true);
            Select();

            var refused = Assert.Throws<InvalidOperationException>(() => vm.ToolCommand.Execute("GenerateSampleData"));

            Assert.StartsWith("When running as a demo", refused.Message);
            Assert.Equal("Exemplar Loans", portfolio.Read<Lender>().Single(l => l.LenderID != lender.LenderID).Company);
            var loans = portfolio.Read<Loan>();
            Assert.NotEmpty(loans);
            foreach (var loan in loans)
            {
                Assert.InRange(portfolio.Matches<Payment>(p => p.LoanID == loan.LoanID).Length, 0, Limits.PaymentsPerLoan);
                var schedule = portfolio.Matches<LoanPaymentSetting>(p => p.LoanID == loan.LoanID).Single();
                Assert.True(schedule.PaymentAmount > 0);
            }
        }
    }
}
