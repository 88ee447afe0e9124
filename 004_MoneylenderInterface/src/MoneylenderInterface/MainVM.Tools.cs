using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3.Records;
using MoneylenderInterface.CustomDataTypes;
using MoneylenderInterface.Tools;

namespace MoneylenderInterface
{
    /// <summary>
    /// The Tools menu's choices that open a window of Tools/ on the loans selected in the list
    /// (ToolCommand in MainWindowVM.cs dispatches them).
    /// </summary>
    public partial class MainVM
    {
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
    }
}
