using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MineDex;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.CustomDataTypes;
using MoneylenderInterface.Interop.AutoPay;
using MoneylenderInterface.PayoffClosing;
using MoneylenderInterface.Tools;
using MoneylenderInterface.Views.Tools;

namespace MoneylenderInterface
{
    /// <summary>
    /// The Tools menu's choices that MainWindowVM.cs dispatches (ToolCommand) and no other part
    /// holds: most open a window of Tools/ on the loans selected in the list.
    /// </summary>
    public partial class MainVM
    {
        // The Reports and Tools menus' state (MainWindowVM.cs).
        private List<FrameworkElement> reportsMenuItems;
        private RelayCommand doReportCommand;
        private bool debugTesting;
        private RelayCommand toolCommand;
        private ProgressWindow toolProgressWindow;
        private int progressMax;
        private int progressVal;

        /// <summary>
        /// The progress of a Tools menu job that shows the progress window (bound by it).
        /// </summary>
        public int ProgressMax { get { return progressMax; } set { Set(() => ProgressMax, ref progressMax, value); } }
        public int ProgressVal { get { return progressVal; } set { Set(() => ProgressVal, ref progressVal, value); } }

        /// <summary>
        /// The names sample borrowers are given.
        /// </summary>
        private static readonly List<string> BorrowerFirstNames = new List<string> { "James", "Mary", "Robert", "Patricia", "John", "Jennifer", "Michael", "Linda", "David", "Elizabeth", "William", "Barbara" };
        private static readonly List<string> BorrowerLastNames = new List<string> { "Smith", "Johnson", "Williams", "Brown", "Jones", "Garcia", "Miller", "Davis", "Rodriguez", "Martinez", "Wilson", "Anderson" };

        private Loan ReadLoan(Moneylender3.Admin.Loan item) => data.Read<Loan>(item.LoanID);

        private List<Guid> SelectedLoanIDs() => ListVM.SelectedLoans.Select(item => item.LoanID).ToList();

        private void BulkLateFee()
        {
            var vm = new BulkAddLateFeesVM(data, ListVM.SelectedLoans.Select(ReadLoan).ToList());
            new BulkAddLateFees { DataContext = vm, Owner = mainView }.ShowDialog();
        }

        private void BulkMaturityChange()
        {
            var vm = new BulkMaturityToolVM { Portfolio = data, SelectedLoans = SelectedLoanIDs() };
            new BulkMaturityTool { DataContext = vm, Owner = mainView }.ShowDialog();
        }

        private void BulkRateChange()
        {
            var vm = new BulkInterestRateChangeVM(data, SelectedLoanIDs());
            if (new BulkInterestRateChange { DataContext = vm, Owner = mainView }.ShowDialog() == true)
                vm.ApplyChanges();
        }

        private void BulkEngineChange()
        {
            var vm = new BulkLoanEngineVM(SelectedLoanIDs().ToArray(), data);
            if (new BulkLoanEngine { DataContext = vm, Owner = mainView }.ShowDialog() == true)
                vm.ApplyChanges();
        }

        private void ExportLoans()
        {
            var window = new ExportSelectedLoans { Owner = mainView, SelectedLoans = SelectedLoanIDs().Select(id => new LoanComboItem { LoanID = id }).ToList() };
            var vm = new ExportSelectedLoansVM(data, window);
            window.DataContext = vm;
            if (window.ShowDialog() == true)
                vm.ExportLoans();
        }

        private void DeletePayments()
        {
            var vm = new DeletePaymentsBetweenDatesVM(data) { Start = DateTime.Today, End = DateTime.Today };
            new DeletePaymentsBetweenDates { DataContext = vm, Owner = mainView }.ShowDialog();
        }

        private void BulkLateFeeCopy()
        {
            // Modeless: the source and the target loans are chosen in the main window meanwhile.
            new BulkCopyLateFees { DataContext = new BulkCopyLateFeesVM(this), Owner = mainView }.Show();
        }

        private void CloseProgressWindow()
        {
            toolProgressWindow?.Close();
        }

        private void StartRefresh()
        {
            RefreshPortfolio();
        }

        private void CancelRefresh()
        {
            refresher?.Stop();
        }

        /// <summary>
        /// Rewrites the portfolio file without the space deleted records left (a backup of it is
        /// kept beside it).
        /// </summary>
        private void CompressPortfolio()
        {
            if (!(data is FilePortfolio file))
            {
                Common.ShowMessage("Only a portfolio file on this computer can be compressed.");
                return;
            }
            file.CompressFile();
            Common.ShowMessage("The portfolio has been compressed.");
        }

        private void ClearEscrowCharges()
        {
            List<Guid> loans = SelectedLoanIDs();
            if (!Common.QueryUser("Delete the escrow charges of the " + loans.Count + " selected loan" + (loans.Count == 1 ? "" : "s") + "?", "Clear Escrow Charges"))
                return;
            foreach (Guid loanID in loans)
            {
                foreach (LoanEscrowSetting charge in data.Matches<LoanEscrowSetting>(c => c.LoanID == loanID))
                    data.Delete(charge);
                data.calculateLoan(loanID);
            }
        }

        /// <summary>
        /// Closes each selected open loan the way its closing wizard does with the wizard's own
        /// choices, on today's date.
        /// </summary>
        private void AutoCloseSelected()
        {
            List<Loan> loans = ListVM.SelectedLoans.Select(ReadLoan).Where(loan => loan.Closed == LoanClosedStatuses.Open).ToList();
            if (!Common.QueryUser("Close the " + loans.Count + " selected open loan" + (loans.Count == 1 ? "" : "s") + " today?", "Close Selected Loans"))
                return;
            foreach (Loan loan in loans)
            {
                LoanClosingVM closing = new LoanClosingVM(data, loan);
                while (closing.CurrentStep != LoanClosingVM.ClosingSteps.Overview)
                    closing.NextStep();
                closing.Finish();
            }
        }

        /// <summary>
        /// Moves the selected loans into another portfolio file: they are exported there and,
        /// once that succeeded, deleted here.
        /// </summary>
        private void ArchiveLoans()
        {
            List<Guid> loans = SelectedLoanIDs();
            var window = new ExportSelectedLoans { Owner = mainView, Title = "Archive Selected Loans", SelectedLoans = loans.Select(id => new LoanComboItem { LoanID = id }).ToList() };
            var vm = new ExportSelectedLoansVM(data, window) { KeepIDs = true };
            window.DataContext = vm;
            if (window.ShowDialog() != true || !vm.ExportLoans())
                return;
            foreach (Guid loanID in loans)
                data.deleteLoan(loanID);
            Refresh();
        }

        private void CloseFromSameBorrower()
        {
            new ProgressWindowVM(mainView, Background_RefreshBalancesHandler);
        }

        /// <summary>
        /// The AutoPay window of the one loan selected, as its details panel opens it.
        /// </summary>
        private void AutoPayments()
        {
            if (ListVM.SelectedLoans.Count != 1 || !data.PortfolioSettings.EnableAutoPay)
                return;
            var loan = new LoanData(data, ListVM.SelectedLoans[0].LoanID);
            if (loan.ServicingBorrower == null || loan.ServicingLender == null)
            {
                Common.ShowMessage("AutoPay needs the loan's primary borrower and primary lender.  Please mark them on the Settings tab using the Star button and try again.");
                return;
            }
            var vm = new AutoPayWindowVM(loan, mainView);
            Common.ShowDialog(() => new AutoPayWindow(), vm, mainView);
            vm.SaveReturnFee();
        }

        /// <summary>
        /// Deletes the messages the program keeps about loans (the list shows them on each loan).
        /// </summary>
        private void ClearSystemNotes()
        {
            Error[] messages = data.Read<Error>();
            if (!Common.QueryUser("Delete the " + messages.Length + " message" + (messages.Length == 1 ? "" : "s") + " kept about the portfolio's loans?", "Clear System Notes"))
                return;
            foreach (Error message in messages)
                data.Delete(message);
            data.ResetDisplayLoans();
            Refresh();
        }

        /// <summary>
        /// Deletes the records that belong to a loan the portfolio no longer holds (with the
        /// transactions of such a loan's accounts).
        /// </summary>
        private void RemoveOrphans()
        {
            var loans = new HashSet<Guid>(data.Read<Loan>().Select(loan => loan.LoanID));
            var orphans = new List<object>();
            foreach (Type type in FilePortfolio.RecordTypes.Where(t => t != typeof(Loan) && t.GetProperty("LoanID")?.PropertyType == typeof(Guid)))
            {
                var records = (Array)typeof(IDataConnector).GetMethod("Read", Type.EmptyTypes).MakeGenericMethod(type).Invoke(data, null);
                foreach (object record in records)
                {
                    Guid loanID = (Guid)type.GetProperty("LoanID").GetValue(record, null);
                    if (loanID != Guid.Empty && !loans.Contains(loanID))
                        orphans.Add(record);
                }
            }
            if (!Common.QueryUser("Delete the " + orphans.Count + " record" + (orphans.Count == 1 ? "" : "s") + " that belong to no loan?", "Remove Orphan Records"))
                return;
            foreach (object record in orphans)
            {
                if (record is LoanAccount account)
                    foreach (LoanTransaction transaction in data.GetTransactions(account.AccountID))
                        data.Delete(transaction);
                data.Delete(record);
            }
        }
    }
}
