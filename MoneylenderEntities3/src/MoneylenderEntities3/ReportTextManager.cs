using System;
using System.Collections.Generic;
using System.Reflection;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Reporting;

namespace MoneylenderEntities3
{
    /// <summary>
    /// The tag values of a report heading (the report classes also call it TextManager,
    /// TextRecordsManager and DocumentTextManager): ReportTitle, ReportDescription, ReportStartDate
    /// and ReportEndDate, and the record tags of the loan (with its servicing borrower and lender)
    /// or of the lender the report is for, named as the merge tags are: "Loan" + property name,
    /// "Borrower" + property name, "Lender" + property name.
    /// </summary>
    public class ReportTextManager
    {
        public ReportTextManager(TemplateType templateType, Preferences settings = null)
        {
            TemplateType = templateType;
            Settings = settings ?? Common.Settings;
        }

        /// <summary>
        /// The header template type (ReportHeaderLoan or ReportHeaderLender).
        /// </summary>
        public TemplateType TemplateType { get; }

        public Preferences Settings { get; }

        public Dictionary<string, object> Tags { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Fills the heading of a loan report; with no loan only the report tags are set.
        /// </summary>
        public void Set(ReportHeader header, Loan loan, IPortfolioAccess data)
        {
            SetReport(header);
            if (loan == null)
                return;
            LoanData bundle = new LoanData(data, loan);
            AddRecord("Loan", loan);
            AddRecord("Borrower", bundle.ServicingBorrower);
            AddRecord("Lender", bundle.ServicingLender);
        }

        /// <summary>
        /// Fills the heading of a lender (portfolio) report.
        /// </summary>
        public void Set(ReportHeader header, Lender lender, IPortfolioAccess data)
        {
            SetReport(header);
            AddRecord("Lender", lender);
        }

        private void SetReport(ReportHeader header)
        {
            Tags["ReportTitle"] = header.ReportTitle;
            Tags["ReportDescription"] = header.ReportDescription;
            Tags["ReportStartDate"] = header.ReportTarget;
            Tags["ReportEndDate"] = header.ReportEnd;
        }

        private void AddRecord(string prefix, object record)
        {
            if (record == null)
                return;
            foreach (PropertyInfo property in record.GetType().GetProperties())
                if (property.GetIndexParameters().Length == 0)
                    Tags[prefix + property.Name] = property.GetValue(record);
        }
    }
}
