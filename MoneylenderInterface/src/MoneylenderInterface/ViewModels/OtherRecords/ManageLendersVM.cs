using System;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.ViewModels.Wizards;
using System.Windows;

namespace MoneylenderInterface.ViewModels.OtherRecords
{
    /// <summary>
    /// Records ▸ Manage Lenders, and the list a loan's lender is picked from.
    /// </summary>
    public class ManageLendersVM : ManageRecordsVM<Lender>
    {
        public ManageLendersVM(IPortfolioAccess data) : base(data) { }

        public Lender SelectedLender { get => Selected; set => Selected = value; }

        protected override Lender New() => new Lender();

        protected override Guid IdOf(Lender record) => record.LenderID;

        protected override string Describe(Lender record) => record.Company;

        protected override bool IsInUse(Lender record) => data.Matches<LoanLenderSetting>(setting => setting.LenderID == record.LenderID).Any();

        protected override bool RunWizard(Lender record) => WizardManager.NewLender(data, record, Application.Current?.MainWindow);
    }
}
