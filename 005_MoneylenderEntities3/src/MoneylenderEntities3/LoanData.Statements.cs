using System.Collections.Generic;

namespace MoneylenderEntities3
{
    /// <summary>
    /// The name under which the statement tags read the loan's transactions of one account.
    /// </summary>
    public partial class LoanData
    {
        public List<Records.LoanTransaction> Transactions(Records.AccountType account) => AccountTransactions(account);
    }
}
