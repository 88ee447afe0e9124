using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using MoneylenderDocuments.Reports;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Reporting;

namespace MoneylenderEntities3
{
    /// <summary>
    /// One line of a report: the object it was made from, the loan, borrower and lender it belongs
    /// to, and the value of each column of the report.
    /// </summary>
    public class ReportRow
    {
        public object Item { get; set; }
        public Guid ItemID { get; set; }
        public Guid LoanID { get; set; }
        public Guid BorrowerID { get; set; }
        public Guid LenderID { get; set; }
        public object[] Values { get; set; }
    }

    /// <summary>
    /// The base of every report (the report classes also call it TimedReportBase,
    /// GeneralDatabaseReport, ReportGroup, MultiLoanStatement and ReportData). Run reads the
    /// template's columns and filters, lets the report gather its records (compileRows), filter and
    /// add them as rows (addRows), and adds up the columns as each column's summation option says.
    /// A column definition is a property path such as "Amount" or "Loan:AccountNumber"; on a row
    /// whose object has no Loan, Borrower or Lender, those records are read from the row's IDs (the
    /// loan of a loan report when the row names none).
    /// </summary>
    public abstract class ReportRun
    {
        protected IPortfolioAccess data;

        /// <summary>
        /// The template being run, with its run-time dates.
        /// </summary>
        public ReportTemplate Report { get; set; }

        /// <summary>
        /// The loan a loan report is run for.
        /// </summary>
        public Guid? CurrentLoan { get; set; }

        public ReportColumn[] Columns { get; protected set; } = new ReportColumn[0];

        /// <summary>
        /// The property path of each column, in the order of Columns.
        /// </summary>
        protected List<string>[] defStrings = new List<string>[0];

        public List<ReportRow> Rows { get; } = new List<ReportRow>();

        /// <summary>
        /// The summation line: one value per column (null where the column has none).
        /// </summary>
        public object[] Totals { get; private set; } = new object[0];

        /// <summary>
        /// The values for the report's heading.
        /// </summary>
        public ReportTextManager Heading { get; private set; }

        /// <summary>
        /// The loan, borrower, lender and item that the next added row belongs to.
        /// </summary>
        protected Guid loanID, borrowerID, lenderID, paymentID;

        protected abstract void compileRows(BackgroundWorker worker, DoWorkEventArgs e);

        protected abstract void addRows(ReportFilter[] filters);

        protected abstract ReportTextManager CreateTextManager(ReportHeader header);

        /// <summary>
        /// The report class that runs a template of the given type, or null for a type that no
        /// report class runs.
        /// </summary>
        public static ReportRun Create(ReportTemplateTypes type)
        {
            switch (type)
            {
                case ReportTemplateTypes.Transaction: return new TransactionReport();
                case ReportTemplateTypes.Payment: return new PaymentReport();
                case ReportTemplateTypes.PaymentSummary: return new TotalsReport();
                case ReportTemplateTypes.FinancialSummary: return new SummaryOfFinancesReport();
                case ReportTemplateTypes.Amortization: return new AmortizeReportRun();
                case ReportTemplateTypes.PortfolioTransactions: return new ActiveLoanPortfolioReport();
                case ReportTemplateTypes.LoanExpenses: return new ReportExpenses();
                case ReportTemplateTypes.PortfolioExpenses: return new ReportExpensesByLoan();
                default: return null;
            }
        }

        /// <summary>
        /// Runs the report template on the portfolio (for a loan report, on the given loan). The
        /// template's DefaultDates set its StartDate and EndDate, except for Custom, which keeps
        /// them as given. The rows, totals and heading are then in Rows, Totals and Heading.
        /// </summary>
        public void Run(IPortfolioAccess portfolio, ReportTemplate report, Guid? loan, BackgroundWorker worker = null)
        {
            data = portfolio;
            Report = report;
            CurrentLoan = loan;
            ReportDateFilter dates = new ReportDateFilter { FilterDates = report.DefaultDates, StartDate = report.StartDate, EndDate = report.EndDate };
            ReportTemplate.ApplyDates(dates);
            report.StartDate = dates.StartDate;
            report.EndDate = dates.EndDate;

            if (this is IClipLoans clipLoans)
                clipLoans.LoanFilterOption = report.DefaultLoanStatus;
            if (this is IClipLender clipLender && report.SelectedLender != Guid.Empty)
                clipLender.TargetLender = portfolio.Read<Lender>(report.SelectedLender);

            Columns = portfolio.Matches<ReportColumn>(c => c.ReportTemplateID == report.ReportTemplateID).OrderBy(c => c.ColumnSortNumber).ToArray();
            defStrings = Columns.Select(c => (c.ColumnDefinition ?? "").Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries).ToList()).ToArray();
            ReportFilter[] filters = portfolio.Matches<ReportFilter>(f => f.ReportTemplateID == report.ReportTemplateID);

            Rows.Clear();
            compileRows(worker, null);
            addRows(filters);
            Totals = Columns.Select((c, i) => Summation(c, Rows.Select(r => r.Values[i]).ToList())).ToArray();
            Heading = CreateTextManager(new ReportHeader { ReportTitle = report.ReportName, ReportDescription = report.Description, ReportTarget = report.StartDate, ReportEnd = report.EndDate });
        }

        /// <summary>
        /// Adds a row made from the item, with the loan, borrower, lender and item IDs set last.
        /// </summary>
        protected void AddDataRow(object item)
        {
            ReportRow row = new ReportRow { Item = item, ItemID = paymentID, LoanID = loanID, BorrowerID = borrowerID, LenderID = lenderID, Values = new object[Columns.Length] };
            for (int i = 0; i < Columns.Length; i++)
                row.Values[i] = getColumnValue(item, new List<string>(defStrings[i]));
            Rows.Add(row);
        }

        /// <summary>
        /// Follows the property path from the item, taking the names off the front of the list. An
        /// empty path gives the item itself; a name that is not found gives null.
        /// </summary>
        protected object getColumnValue(object item, List<string> definition)
        {
            object value = item;
            while (definition.Count > 0 && value != null)
            {
                string name = definition[0];
                definition.RemoveAt(0);
                PropertyInfo property = value.GetType().GetProperty(name);
                if (property != null)
                    value = property.GetValue(value);
                else if (value == item)
                    value = ContextRecord(name);
                else
                    value = null;
            }
            return value;
        }

        /// <summary>
        /// The day after an end date, so that the end date counts as a whole day.
        /// </summary>
        internal static DateTime DayAfter(DateTime end)
        {
            return end < DateTime.MaxValue.AddDays(-1) ? end.Date.AddDays(1) : DateTime.MaxValue;
        }

        private object ContextRecord(string name)
        {
            switch (name)
            {
                case "Loan": return loanID != Guid.Empty ? data.Read<Loan>(loanID) : CurrentLoan.HasValue ? data.Read<Loan>(CurrentLoan.Value) : null;
                case "Borrower": return borrowerID == Guid.Empty ? null : data.Read<Borrower>(borrowerID);
                case "Lender": return lenderID == Guid.Empty ? null : data.Read<Lender>(lenderID);
                default: return null;
            }
        }

        private static object Summation(ReportColumn column, List<object> values)
        {
            List<double> numbers = values.Where(v => v is IConvertible && !(v is string) && !(v is DateTime) && !(v is bool)).Select(v => Convert.ToDouble(v)).ToList();
            List<object> present = values.Where(v => v != null).ToList();
            switch (column.SummationOption)
            {
                case ReportSummationOption.StaticText: return column.SummationText;
                case ReportSummationOption.Sum: return numbers.Sum();
                case ReportSummationOption.Count: return present.Count;
                case ReportSummationOption.Average: return numbers.Count == 0 ? (object)null : numbers.Average();
                case ReportSummationOption.Min: return present.Count == 0 ? null : present.Min();
                case ReportSummationOption.Max: return present.Count == 0 ? null : present.Max();
                case ReportSummationOption.First: return values.FirstOrDefault();
                case ReportSummationOption.Last: return values.LastOrDefault();
                default: return null;
            }
        }

        /// <summary>
        /// The text of a value in the column's format, with the portfolio's currency and rate
        /// formats. Empty for null and for dates left unset.
        /// </summary>
        public string FormatValue(ReportColumn column, object value)
        {
            if (value == null || (value is DateTime date && (date == DateTime.MinValue || date == DateTime.MaxValue)))
                return "";
            Preferences settings = data?.PortfolioSettings ?? Common.Settings;
            switch (column.Format)
            {
                case ReportColumnFormats.ShortDate: return string.Format("{0:d}", value);
                case ReportColumnFormats.DateTime: return string.Format("{0:g}", value);
                case ReportColumnFormats.Currency: return settings.CurrencyToString(Convert.ToDouble(value));
                case ReportColumnFormats.CleanCurrency: return string.Format("{0:#,##0.00}", value);
                case ReportColumnFormats.Rate: return string.Format(settings.InterestStringFormat, value);
                case ReportColumnFormats.Integer: return string.Format("{0:0}", value);
                case ReportColumnFormats.TrueFalse: return Convert.ToBoolean(value) ? "True" : "False";
                default: return value.ToString();
            }
        }

        // The names under which the report classes set the row's IDs and add their rows.
        protected Guid _loanID { get => loanID; set => loanID = value; }
        protected Guid _actualLoanID { get => loanID; set => loanID = value; }
        protected Guid _borrowerID { get => borrowerID; set => borrowerID = value; }
        protected Guid BorrowerID { get => borrowerID; set => borrowerID = value; }
        protected Guid _lenderID { get => lenderID; set => lenderID = value; }
        protected Guid LenderID { get => lenderID; set => lenderID = value; }
        protected Guid _itemID { get => paymentID; set => paymentID = value; }
        protected Loan currentLoan { set => loanID = value == null ? Guid.Empty : value.LoanID; }
        protected Borrower currentBorrower { set => borrowerID = value == null ? Guid.Empty : value.BorrowerID; }
        protected Lender currentLender { set => lenderID = value == null ? Guid.Empty : value.LenderID; }
        protected void AddGenericRow(object item) => AddDataRow(item);
        protected void AddTemplateRow(object item) => AddDataRow(item);
        protected void append(object item) => AddDataRow(item);
        protected void addRow(object item) => AddDataRow(item);
        protected void addCalculatedRow(object item) => AddDataRow(item);
        protected object getSortValue(object item, List<string> definition) => getColumnValue(item, definition);
        protected object getDefinitionValue(object item, List<string> definition) => getColumnValue(item, definition);
    }
}
