using System;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.ViewModels.OtherRecords
{
    /// <summary>
    /// Records ▸ Manage Lenders, and the list a loan's lender is picked from.
    /// </summary>
    public class ManageLendersVM : ManageRecordsVM<Lender>
    {
        public ManageLendersVM(IPortfolioAccess data) : base(data) { }

        public Lender SelectedLender { get => Selected; set => Selected = value; }

        protected override Guid IdOf(Lender record) => record.LenderID;

        protected override string Describe(Lender record) => record.Company;

        protected override bool IsInUse(Lender record) => data.Matches<LoanLenderSetting>(setting => setting.LenderID == record.LenderID).Any();
    }
}
