/*
 * Reports portfolio-wide totals from a list of SummaryOfPaymentsRecord items. addRows keeps the
 * filters it is given, removes each record that fails any of them, and adds one template row per
 * remaining record in list order. The header is built from an in-memory Lender labelled "Portfolio
 * Total" rather than a stored lender. filterLoans turns LoanFilterOption into a subset of loans,
 * matched by closed status or by next payment due date. LoanFilterOption and TargetLender are
 * plain settable properties.
 */
using System;
using System.Collections.Generic;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.Reporting
{
    /// <summary>
    /// A report that returns totals for a time period
    /// </summary>
    public partial class TotalsReport : ReportGroup, IClipLoans, IClipLender
    {
        List<SummaryOfPaymentsRecord> srpcds;

        /// <summary>
        /// Holds the last set of options passed to addRows.
        /// </summary>
        ReportFilter[] filters;
        ReportFilterLoanStatus loanFilterOption;
        public ReportFilterLoanStatus LoanFilterOption { get { return loanFilterOption; } set { loanFilterOption = value; } }

        Records.Lender targetLender;
        public Records.Lender TargetLender { get { return targetLender; } set { targetLender = value; } }

        protected override void addRows(ReportFilter[] arrOptions)
        {
            filters = arrOptions; // store for future use

            // loop through the options,  loan status and payment applied,  etc
            foreach (var option in arrOptions)
                filterItems(option, srpcds);


            foreach (var item in srpcds)
            {
                AddTemplateRow(item);
            }
        }

        protected override TextRecordsManager CreateTextManager(FieldManager fm)
        {
            var mgr = new TextRecordsManager(TemplateType.ReportHeaderLender, data.PortfolioSettings);

            // Both Company and PayableTo are set to the label; other Lender fields keep their
            // defaults.
            mgr.Set(fm, new Records.Lender { Company = "Portfolio Total", PayableTo = "Portfolio Total" }, data);

            return mgr;
        }

        // convert the Report.LoanFilterOption to the list of loans we are going to put in the report
        List<Records.Loan> filterLoans(List<Records.Loan> loans)
        {
            // AllRecords returns the input list itself, not a copy, so callers that change the
            // result change the source list.
            if (LoanFilterOption == ReportFilterLoanStatus.AllRecords) return loans; // most common,  done

            // Every other option builds a new list, so the source list is left unchanged.
            var result = new List<Records.Loan>();

            switch (LoanFilterOption)
            {
                // Applications and denied applications are excluded here.
                case ReportFilterLoanStatus.AllLoans:
                    foreach (var loan in loans)
                        if (loan.Closed == LoanClosedStatuses.Open ||
                            loan.Closed == LoanClosedStatuses.Satisfied ||
                            loan.Closed == LoanClosedStatuses.Unsatisfied)
                            result.Add(loan);
                    break;
                case ReportFilterLoanStatus.Open:
                    foreach (var loan in loans) if (loan.Closed == LoanClosedStatuses.Open) result.Add(loan);
                    break;
                // Closed covers both satisfied and unsatisfied loans.
                case ReportFilterLoanStatus.Closed:
                    foreach (var loan in loans)
                        if (loan.Closed == LoanClosedStatuses.Satisfied || loan.Closed == LoanClosedStatuses.Unsatisfied)
                            result.Add(loan);
                    break;
                // Checks only NextPaymentDue, not Closed: a loan due today or earlier is kept
                // whatever its status.
                case ReportFilterLoanStatus.PaymentsDue:
                    foreach (var loan in loans) if (loan.NextPaymentDue <= DateTime.Today) result.Add(loan);
                    break;
                case ReportFilterLoanStatus.PastDueLoans:
                    // Keeps loans due at least 30 days before today: with today as day T, a loan
                    // due on T-31 or T-30 is kept, but one due on T-29 is not.
                    foreach (var loan in loans) if (loan.NextPaymentDue <= DateTime.Today.AddDays(-30)) result.Add(loan);
                    break;
                case ReportFilterLoanStatus.ActiveApplications:
                    foreach (var loan in loans) if (loan.Closed == LoanClosedStatuses.Application) result.Add(loan);
                    break;
                case ReportFilterLoanStatus.DeniedApplications:
                    foreach (var loan in loans) if (loan.Closed == LoanClosedStatuses.DeniedApplication) result.Add(loan);
                    break;
                case ReportFilterLoanStatus.AllApplications:
                    foreach (var loan in loans)
                        if (loan.Closed == LoanClosedStatuses.Application || loan.Closed == LoanClosedStatuses.DeniedApplication)
                            result.Add(loan);
                    break;

                // OpenRecords joins active applications with open loans, whereas AllLoans drops
                // applications but adds closed loans.
                case ReportFilterLoanStatus.OpenRecords:
                    foreach (var loan in loans)
                        if (loan.Closed == LoanClosedStatuses.Application || loan.Closed == LoanClosedStatuses.Open)
                            result.Add(loan);
                    break;
                // An option with no case here returns an empty list.
                default:
                    break;
            }

            return result;

        }

        /// <summary>
        /// Walks backwards so removing a record does not shift the ones still to be checked.
        /// </summary>
        void filterItems(ReportFilter RFOption, List<SummaryOfPaymentsRecord> Items)
        {
            for (int i = Items.Count - 1; i >= 0; i--) // loop backwards through pmts items,  remove ones we don't want
                if (!RFOption.FilterPasses(Items[i], Report.EndDate))
                    Items.RemoveAt(i);
        }
    }
}
