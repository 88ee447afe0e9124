using System;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3
{
    /// <summary>
    /// The loan calculations the portfolio runs for its callers (the refresh scheduler, the network
    /// server): a recalculation saves the loan's ledger and balances and tells the listeners.
    /// </summary>
    public partial class FilePortfolio
    {
        public void calculateLoan(Guid loanID)
        {
            calculateLoan(loanID, DateTime.MinValue);
        }

        public void calculateLoan(Guid loanID, DateTime date)
        {
            Loan loan = Read<Loan>(loanID);
            CalculatorManager.RecalculateLoan(this, loan, date);
            LoanRecalculated?.Invoke(loanID);
        }

        /// <summary>
        /// Brings the loan's amount due and dates to today from its stored ledger.
        /// </summary>
        public void refreshAmountDue(Guid loanID)
        {
            CalculatorManager.GetCalculator(this, Read<Loan>(loanID))?.RefreshAmountDue();
        }
    }
}
