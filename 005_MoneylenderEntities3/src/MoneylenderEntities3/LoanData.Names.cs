using System.Collections.Generic;

namespace MoneylenderEntities3
{
    /// <summary>
    /// Names under which callers reach the loan's store and its account transactions.
    /// </summary>
    public partial class LoanData
    {
        public IPortfolioAccess Portfolio => Access;

        public List<Records.LoanTransaction> GetTransactions(Records.AccountType account) => AccountTransactions(account);
    }
}
