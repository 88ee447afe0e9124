namespace MoneylenderEntities3
{
    /// <summary>
    /// The names the AutoPay window reaches the loan's portfolio and its parties by.
    /// </summary>
    public partial class LoanData
    {
        public IPortfolioAccess MoneylenderDatabase => Access;

        public Records.Borrower Borrower => ServicingBorrower;

        public Records.Lender Lender => ServicingLender;
    }
}
