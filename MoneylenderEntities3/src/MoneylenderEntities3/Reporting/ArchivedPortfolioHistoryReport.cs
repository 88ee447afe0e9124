/*
 * Filters, optionally sorts and appends the same kind of records as the active-portfolio report,
 * and builds the same lender header. It reads the report end date once before filtering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3.Records;


namespace MoneylenderEntities3.Reporting {
    public partial class ArchivedPortfolioHistoryReport : TimedReportBase, IClipLoans, IClipLender {
        public ReportFilterLoanStatus LoanFilterOption { get; set; }

        public Lender TargetLender { get; set; }


        /// <summary>
        /// Starts null, and addRows reads Count straight away, so the list must be set before rows
        /// are added.
        /// </summary>
        List<TempRecord> records = null;

        protected override void addRows(ReportFilter[] filters) {
            DateTime end = Report.EndDate;
            for (var i = records.Count - 1; i >= 0; i--) {
                foreach (var filter in filters) {
                    if (!filter.FilterPasses(records[i], end)) {
                        records.RemoveAt(i);
                        break;
                    }
                }
            }

            if (Columns.Any(c => c.IsPrimary == true)) {
                var c = Columns.First(col => col.IsPrimary == true);
                // defStrings is indexed in parallel with Columns, so the primary column's position
                // selects its entry. Only the first primary column is used.
                var values = defStrings[Array.IndexOf(Columns, c)];

                var pad = new object[records.Count];
                for (var i = 0; i < records.Count; ++i) {
                    pad[i] = getColumnValue(records[i], new List<String>(values));
                }
                var carray = records.ToArray();
                // The keys must be comparable with each other. Array.Sort is unstable, so records
                // with equal keys may change order.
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
