/*
 * Builds report rows from TempRecord entries and a lender header. addRows drops every record that
 * fails any filter at the report end date. If a primary column exists, it orders the remaining
 * records by that column's value, then appends each one. CreateTextManager uses a "Portfolio
 * Total" lender when no target lender is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MoneylenderEntities3.Reporting
{
    /// <summary>
    /// Bundles one transaction with its loan, borrower and lender, so a filter or column reads all
    /// four from one item.
    /// </summary>
    internal class TempRecord {
        public Records.LoanTransaction Transaction { get; set; }
        public Records.Loan Loan { get; set; }
        public Records.Borrower Borrower { get; set; }
        public Records.Lender Lender { get; set; }
    }

    public partial class ActiveLoanPortfolioReport : TimedReportBase, IClipLoans, IClipLender {
        public ReportFilterLoanStatus LoanFilterOption { get; set; }

        public Records.Lender TargetLender { get; set; }


        List<TempRecord> records = null;

        protected override void addRows(Records.ReportFilter[] filters) {
            // Walks backwards so RemoveAt never shifts an index still to be checked: with three
            // records, removing index 2 leaves 0 and 1 in place.
            for (var i = records.Count - 1; i >= 0; i--) {
                foreach (var filter in filters) {
                    if (!filter.FilterPasses(records[i], Report.EndDate)) {
                        records.RemoveAt(i);
                        break;
                    }
                }
            }

            if (Columns.Any(c => c.IsPrimary == true)) {
                var c = Columns.First(col => col.IsPrimary == true);
                var values = defStrings[Array.IndexOf(Columns, c)];

                var pad = new object[records.Count];
                for (var i = 0; i < records.Count; ++i) {
                    pad[i] = getColumnValue(records[i], new List<String>(values));
                }
                var carray = records.ToArray();
                // Sorts the keys and reorders the records with them: keys 3, 1, 2 for A, B, C give
                // B, C, A.
                Array.Sort(pad, carray);
                records = carray.ToList();
            }

            foreach (var r in records) append(r);
        }

        protected override TextManager CreateTextManager(ReportTransactionQuery query) {
            TextManager result = new TextManager(TemplateType.ReportHeaderLender, data.PortfolioSettings);

            result.Set(
                query, // IReportParamResolve,
                TargetLender != null ? TargetLender : new Records.Lender() { Company = "Portfolio Total", PayableTo = "Portfolio Total" }, // Lender, 
                data); // IFinancialLookup
            return result;
        }
    }
}
