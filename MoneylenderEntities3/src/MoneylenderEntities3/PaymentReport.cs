/*
 * Builds a report of one loan's payments. compileRows fills pmts with payments whose LoanID
 * matches CurrentLoan and whose PaymentDate falls in the report's date range. addRows then removes
 * the payments that fail any report filter and sorts the rest. It caches the loan, primary
 * borrower and servicing lender IDs, and adds one template row per payment. CreateTextManager
 * supplies the loan-header text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3
{
    /// <summary>
    /// A report of transaction records that are Payments.
    /// </summary>
    public class PaymentReport: ReportGroup
    {
        List<Records.Payment> pmts;

        /// <summary>
        /// Removes failing items from the list in place; walking backwards keeps RemoveAt from
        /// shifting items not yet checked.
        /// </summary>
        void filterItems(ReportFilter option, List<Records.Payment> items)
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (!option.FilterPasses(items[i], Report.EndDate))
                    items.RemoveAt(i);
            }
        }

        protected override void addRows(ReportFilter[] arrOptions)
        {
            foreach (var option in arrOptions) filterItems(option, pmts);

            // Ties on PaymentDate are ordered by ascending Amount.
            pmts = pmts.OrderBy(a => a.PaymentDate).ThenBy(a => a.Amount).ToList();

            if (pmts == null) return;

            if (CurrentLoan.HasValue)
            {
                _loanID = CurrentLoan.Value; // store,  for efficiency
                var primary = data.FirstOrDefault<Records.LoanBorrowerSetting>(ll => ll.LoanID == _loanID && ll.IsPrimary == true);
                _borrowerID = (primary == null) ? Guid.Empty : primary.BorrowerID;

                var svc = data.FirstOrDefault<Records.LoanLenderSetting>(ll => ll.LoanID == _loanID && ll.IsServicingLender == true);
                _lenderID = (svc == null) ? Guid.Empty : svc.LenderID;
            }

            foreach (var pmt in pmts)
            {
                _itemID = pmt.PaymentID;

                AddTemplateRow(pmt);
            }
        }

        protected override void compileRows(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
        {
            if (!CurrentLoan.HasValue || Guid.Empty.Equals(CurrentLoan.Value))
                pmts = new List<Records.Payment>();
            else
                pmts = data.Matches<Records.Payment>(pp => pp.LoanID == CurrentLoan.Value).ToList();  // filtered by loan ID,  then by time below

            var endDate1 = Report.EndDate;
            // Adding a day makes the end date inclusive with the < test below, so an end of
            // midnight on day D lets payments at any time on D through. The guard skips the
            // addition near DateTime.MaxValue, where AddDays would throw.
            if (endDate1 < (DateTime.MaxValue).AddDays(-1))
                endDate1 = endDate1.AddDays(1);

            pmts = pmts.Where(a => a.PaymentDate >= Report.StartDate && a.PaymentDate < endDate1).ToList();
        }

        protected override TextRecordsManager CreateTextManager(FieldManager fm)
        {
            TextRecordsManager mgr = new TextRecordsManager(TemplateType.ReportHeaderLoan, data.PortfolioSettings);

            var loan = (CurrentLoan.HasValue) ? data.Read<Records.Loan>(CurrentLoan.Value) : null;

            mgr.Set(fm, loan, data);

            return mgr;
        }
    }
}
