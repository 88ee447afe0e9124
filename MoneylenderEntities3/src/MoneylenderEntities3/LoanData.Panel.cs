using System.Collections.Generic;
using System.Linq;

namespace MoneylenderEntities3
{
    /// <summary>
    /// The names the loan details panel reads the loan's records by, and the records only the panel
    /// lists (special settings, expenses, notes, attachments and their folders). The panel's lists
    /// are read again by their loading methods; the others, as everywhere here, on first use.
    /// </summary>
    public partial class LoanData
    {
        private List<Records.LoanExpense> expenses;
        private List<Records.QuickNote> notes;
        private List<Records.Attachment> attachments;
        private List<Records.AttachmentFolder> attachmentfolders;

        public List<Records.Payment> GetLoanPayments() => Payments;
        public List<Records.LoanPaymentSetting> getRegularPaymentMods() => RegularPayments;
        public Records.Borrower GetServicingBorrower() => ServicingBorrower;
        public Records.Lender GetServicingLender() => ServicingLender;
        public List<Records.LoanPrincipalSetting> getPrincipalMods() => Principal;
        public List<Records.LoanAdjustment> getAdjustmentMods() => Adjustments;
        public List<Records.LoanInterestSetting> getInterestRateMods() => Rates;
        public List<Records.LoanLateFeeSetting> getLateFeeMods() => LateFees;
        public List<Records.LoanOtherFeeSettings> getOtherFeeMods() => OtherFees;
        public List<Records.LoanExtensionAccountSetting> GetExtensions() => ExtensionSettings;
        public List<Records.LoanBorrowerSetting> GetBorrowerAssignments() => BorrowerSettings;
        public Records.LoanLenderSetting[] GetLenderAssignments() => LenderSettings;

        public List<Records.LoanSpecialSetting> GetLoanSpecialSettings()
        {
            return Access.Matches<Records.LoanSpecialSetting>(s => s.LoanID == Loan.LoanID).ToList();
        }

        /// <summary>
        /// Reads the loan again from the store and forgets its borrowers and lenders, so the next
        /// read of either takes what was written since.
        /// </summary>
        public void RefreshLoan(IPortfolioAccess access)
        {
            Access = access;
            Loan = access.Read<Records.Loan>(Loan.LoanID);
            borrowersettings = null;
            borrowers = null;
            servicingBorrower = null;
            lendersettings = null;
            lenders = null;
            servicingLender = null;
        }

        public void Expenses(IPortfolioAccess access)
        {
            expenses = access.Matches<Records.LoanExpense>(e => e.LoanID == Loan.LoanID).OrderBy(e => e.ExpenseDate).ToList();
        }

        public List<Records.LoanExpense> DataModelExpenses()
        {
            if (expenses == null)
                Expenses(Access);
            return expenses;
        }

        public void Notes(IPortfolioAccess access)
        {
            notes = access.Matches<Records.QuickNote>(n => n.LoanID == Loan.LoanID).OrderByDescending(n => n.NoteDate).ToList();
        }

        public List<Records.QuickNote> DataModelNotes()
        {
            if (notes == null)
                Notes(Access);
            return notes;
        }

        public void Attachments(IPortfolioAccess access)
        {
            attachments = access.Matches<Records.Attachment>(a => a.LoanID == Loan.LoanID).ToList();
            attachmentfolders = access.Matches<Records.AttachmentFolder>(f => f.LoanID == Loan.LoanID).ToList();
        }

        public List<Records.Attachment> DataModelAttachments()
        {
            if (attachments == null)
                Attachments(Access);
            return attachments;
        }

        public List<Records.AttachmentFolder> DataModelAttachmentFolders()
        {
            if (attachmentfolders == null)
                Attachments(Access);
            return attachmentfolders;
        }
    }
}
