/*
 * Lists the current loan's transactions from its account of the report's default account type,
 * limited to the report date range and ordered by TransactionSortableNumber. compileRows fills
 * txns. addRows caches the loan, primary borrower and servicing lender IDs, removes transactions
 * that fail any filter, and adds a template row for each one left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3
{
    /// <summary>
    /// A report of transaction records that are Transactions.
    /// </summary>
    public class TransactionReport : ReportGroup
    {
        List<Records.LoanTransaction> txns;

        protected override void addRows(ReportFilter[] arrOptions)
        {
            // txns stays null when compileRows has never reached its assignment, as with no loan
            // or no matching account.
            if (txns == null) return;

            if (CurrentLoan.HasValue)
            {
                _loanID = CurrentLoan.Value; // store,  for efficiency
                var primary = data.FirstOrDefault<Records.LoanBorrowerSetting>(ll => ll.LoanID == _loanID && ll.IsPrimary == true);
                _borrowerID = (primary == null) ? Guid.Empty : primary.BorrowerID;

                var svc = data.FirstOrDefault<Records.LoanLenderSetting>(ll => ll.LoanID == _loanID && ll.IsServicingLender == true);
                _lenderID = (svc == null) ? Guid.Empty : svc.LenderID;
            }

            foreach (var option in arrOptions) // loop through the options,  loan status and payment applied,  etc
                for (int i = txns.Count - 1; i >= 0; i--) // loop backwards through Items,  remove ones we don't want
                    if (!option.FilterPasses(txns[i], Report.EndDate))
                        txns.RemoveAt(i);


            foreach (var txn in txns)
            {
                AddTemplateRow(txn);
            }
        }

        protected override void compileRows(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
        {
            if (!CurrentLoan.HasValue || Guid.Empty.Equals(CurrentLoan.Value)) return;

            // Create list of all loan transasctions for the loan
            var firstAccount = data.Matches<Records.LoanAccount>(aa => aa.LoanID == CurrentLoan.Value && aa.AccountType == Report.DefaultAccount).FirstOrDefault();

            // A loan with no account of the default type gives no rows.
            if (firstAccount == null) return;

            txns = data.GetTransactions(firstAccount.AccountID);
            // Truncating EndDate to its date before adding a day includes the whole end day
            // whatever its time part; MaxValue is kept as is, since adding to it would throw.
            var endDate1 = Report.EndDate != DateTime.MaxValue ? (Report.EndDate.Date).AddDays(1) : DateTime.MaxValue;
            txns = txns.Where(a => a.TransactionDate >= this.Report.StartDate && a.TransactionDate < endDate1)
                .OrderBy(a=>a.TransactionSortableNumber).ToList();

        }

        protected override TextRecordsManager CreateTextManager(FieldManager fm)
        {
            TextRecordsManager mgr = new TextRecordsManager(TemplateType.ReportHeaderLoan, data.PortfolioSettings);

            // Without a loan, the header manager is returned without its fields set.
            if (CurrentLoan.HasValue)
                mgr.Set(fm, data.Read<Records.Loan>(CurrentLoan.Value), data);

            return mgr;
        }
    }
}
