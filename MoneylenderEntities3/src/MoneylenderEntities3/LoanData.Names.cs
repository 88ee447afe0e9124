using System;
using System.Collections.Generic;
using System.Linq;

namespace MoneylenderEntities3
{
    /// <summary>
    /// Names under which callers reach the loan's store and its account transactions.
    /// </summary>
    public partial class LoanData
    {
        public IPortfolioAccess Portfolio => Access;

        public IPortfolioAccess ConnectedPortfolio => Access;

        public List<Records.LoanTransaction> GetTransactions(Records.AccountType account) => AccountTransactions(account);
        public List<Records.LoanTransaction> Transactions(Records.AccountType account) => AccountTransactions(account);
        public List<Records.LoanTransaction> TransactionsForAccount(Records.AccountType account) => AccountTransactions(account);
        public List<Records.LoanTransaction> AccountTransactionList(Records.AccountType account) => AccountTransactions(account);
        public void ReplacePaymentsClearEscrow(List<Records.Payment> payments) => AdjustPaymentList(payments);
        public void ReplacePaymentsOnly(List<Records.Payment> payments) => SetPaymentCollection(payments);
        public IPortfolioAccess LoanPortfolio => Access;

        // The names the Tools menu's bulk changes read the loan and its settings by.
        public Records.Loan GetBaseSetting() => Loan;
        public List<Records.LoanPaymentSetting> GetPayments() => RegularPayments;
        public List<Records.LoanInterestSetting> GetInterests() => Rates;
        public List<Records.LoanLateFeeSetting> GetLoanLateFeeSettings() => LateFees;

        /// <summary>
        /// The custom value of that name on the record, with its full text, or null.
        /// </summary>
        public Records.CustomValue FindCustomField(Guid recordID, RecordID recordType, string name)
        {
            var value = Access.Matches<Records.CustomValue>(v => v.ParentID == recordID).FirstOrDefault(v => v.RecordType == recordType && v.Name == name);
            value?.RetrieveExtraBinaryData(Access);
            return value;
        }
    }
}
