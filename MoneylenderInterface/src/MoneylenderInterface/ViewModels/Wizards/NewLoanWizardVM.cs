using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.Controls;

namespace MoneylenderInterface.ViewModels.Wizards
{
    /// <summary>
    /// A loan's own settings as the loan dialog edits them, with the loan's custom field values; the
    /// caller saves the loan and then the values.
    /// </summary>
    public class NewLoanWizardVM : ViewModelBase
    {
        private Loan loan;
        private CustomValuesVM customs;

        public NewLoanWizardVM(IPortfolioAccess portfolio, Loan loan)
        {
            Loan = loan;
            Customs = new CustomValuesVM(portfolio, RecordID.Loan, loan.LoanID);
        }

        public Loan Loan { get => loan; set => SetProperty(() => Loan, ref loan, value); }

        public CustomValuesVM Customs { get => customs; set => SetProperty(() => Customs, ref customs, value); }
    }
}
