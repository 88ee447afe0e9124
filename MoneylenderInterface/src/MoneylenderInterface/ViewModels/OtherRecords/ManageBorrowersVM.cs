using System;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.ViewModels.Wizards;
using System.Windows;

namespace MoneylenderInterface.ViewModels.OtherRecords
{
    /// <summary>
    /// Records ▸ Manage Borrowers, and the list a loan's borrower is picked from.
    /// </summary>
    public class ManageBorrowersVM : ManageRecordsVM<Borrower>
    {
        public ManageBorrowersVM(IPortfolioAccess data) : base(data) { }

        public Borrower SelectedBorrower { get => Selected; set => Selected = value; }

        protected override Borrower New() => new Borrower();

        protected override Guid IdOf(Borrower record) => record.BorrowerID;

        protected override string Describe(Borrower record) => record.FullName();

        protected override bool IsInUse(Borrower record) => data.Matches<LoanBorrowerSetting>(setting => setting.BorrowerID == record.BorrowerID).Any();

        protected override bool RunWizard(Borrower record) => WizardManager.NewBorrower(data, record, Application.Current?.MainWindow);
    }
}
