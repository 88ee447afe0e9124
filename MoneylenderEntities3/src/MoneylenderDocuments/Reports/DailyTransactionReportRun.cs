/*
 * Lists a loan's calculated payments that fall within the report's date range as report rows,
 * ordered by date and then by amount. compileRows calculates the loan and keeps payments from
 * StartDate through the whole EndDate day. addRows then drops the payments that any report filter
 * rejects, sorts the rest and adds one row per payment with its payment ID set.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Calculator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace MoneylenderDocuments.Reports
{
    public class DailyTransactionReportRun : ReportRun
    {
        private List<Payment> pmts;

        protected override void addRows(ReportFilter[] filters)
        {
            foreach (ReportFilter rf in filters)
            {
                RemoveOutOfRangeRecords(rf, pmts);
            }

            pmts = pmts.OrderBy(p => p.PaymentDate).ThenBy(p => p.Amount).ToList();
            if (pmts == null)
            {
                return;
            }

            if (CurrentLoan != null)
            {
                loanID = CurrentLoan.Value;
                LoanBorrowerSetting bpri = data.FirstOrDefault<LoanBorrowerSetting>(ll => ll.LoanID == loanID && ll.IsPrimary == true);
                borrowerID = bpri == null ? Guid.Empty : bpri.BorrowerID;
                LoanLenderSetting lls = data.FirstOrDefault<LoanLenderSetting>(ll => ll.LoanID == loanID && ll.IsServicingLender == true);
                lenderID = lls == null ? Guid.Empty : lls.LenderID;
            }

            foreach (MoneylenderEntities3.Records.Payment p in pmts)
            {
                paymentID = p.PaymentID;
                AddGenericRow(p);
            }
        }

        protected override void compileRows(BackgroundWorker chief, DoWorkEventArgs e)
        {

            // With no loan, pmts becomes an empty list rather than null, so addRows has a list to
            // filter and sort.
            if (CurrentLoan == null || CurrentLoan.Value == Guid.Empty)
            {
                pmts = new List<Payment>();
                return;
            }

            CalculatedLoan calcLoan = CalculatorManager.Calculate(data, data.Read<MoneylenderEntities3.Records.Loan>(CurrentLoan.Value));

            pmts = calcLoan.Payments;
            DateTime eDate = this.Report.EndDate;
            // Moving the cutoff one day later makes it an exclusive bound that covers all of
            // EndDate's day. For example, an EndDate of March 31 at midnight keeps payments at any
            // time on March 31. Near DateTime.MaxValue the step is skipped to avoid overflow.
            if (eDate < DateTime.MaxValue.AddDays(-1))
            {
                eDate = eDate.AddDays(1);
            }
            pmts = calcLoan.Payments.Where(p => p.PaymentDate >= Report.StartDate && p.PaymentDate < eDate).ToList();

        }

        protected override DocumentTextManager CreateTextManager(ReportTextData report)
        {
            DocumentTextManager dtm = new DocumentTextManager(TemplateType.ReportHeaderLoan, data.PortfolioSettings);
            dtm.Set(report, CurrentLoan == null ? null : data.Read<Loan>(CurrentLoan.Value), data);
            return dtm;
        }

        /// <summary>
        /// Removes payments in place from the given list, and returns early when there is no filter
        /// or nothing to remove.
        /// </summary>
        private void RemoveOutOfRangeRecords(ReportFilter filter, List<Payment> payments)
        {
            if (filter == null || payments == null || payments.Count < 1)
            {
                return;
            }

            // Walking backwards lets RemoveAt run without shifting the indices still to be
            // visited.
            for (int i = payments.Count - 1; i >= 0; i--)
            {
                if (!filter.FilterPasses(payments[i], Report.EndDate))
                {
                    payments.RemoveAt(i);
                }
            }
        }

    }
}
