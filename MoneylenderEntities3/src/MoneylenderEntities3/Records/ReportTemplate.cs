/*
 * Holds a saved report definition (name, type, sort, menu visibility, font and default filter
 * enums) plus Exclude-marked properties for lender, borrower and date range. The static ApplyDates
 * turns an IReportDateRanger's FilterDates choice into its StartDate and EndDate, working from
 * DateTime.Today so every bound falls at midnight except AllTime's extremes. ValidReports lists
 * four report types, and the alias properties at the end read and write the same values as
 * ReportTemplateID, ShowOnMenu, SortOrder and ReportName.
 */
using System;
using System.Collections.Generic;

using MineDex;

using MoneylenderEntities3.Reporting;

namespace MoneylenderEntities3.Records
{
    public class ReportTemplate
    {
        [Field(FieldTypes.Guid)]
        public Guid ReportTemplateID { get; set; }

        [Field(FieldTypes.String, Length = 50)]
        public string ReportName { get; set; }

        [Field(FieldTypes.String, Length = 250)]
        public string Description { get; set; }

        [Field(FieldTypes.Enum)]
        public ReportTemplateTypes ReportType { get; set; }

        public int SortOrder { get; set; }

        public bool SortAscending { get; set; }

        public bool ShowOnMenu { get; set; }

        [Field(FieldTypes.Enum)]
        public ReportFilterOptions FilterOptions { get; set; }

        [Field(FieldTypes.Enum)]
        public AccountType DefaultAccount { get; set; }

        [Field(FieldTypes.Enum)]
        public ReportFilterDateTypes DefaultDates { get; set; }

        [Field(FieldTypes.Enum)]
        public ReportFilterLoanStatus DefaultLoanStatus { get; set; }

        [Field(FieldTypes.Enum)]
        public ReportFilterLenderOption DefaultLenderOption { get; set; }

        [Field(FieldTypes.Enum)]
        public ReportFilterBorrowerOption DefaultBorrowerOption { get; set; }

        [Field(FieldTypes.Enum)]
        public ReportPrinterDefaults DefaultPrintSettings { get; set; }

        public int FontSize { get; set; }

        [Field(FieldTypes.String, Length=80)]
        public string FontFamily { get; set; }

        public Guid ReportHeaderTemplateID { get; set; }

        public bool LimitToOneBorrower { get; set; }

        /// <summary>
        /// Applies a date range to a report, given the filter option
        /// </summary>
        public static void ApplyDates(IReportDateRanger report)
        {
            // A FilterDates value with no case here leaves StartDate and EndDate exactly as they
            // were.
            switch (report.FilterDates)
            {
                case ReportFilterDateTypes.AllTime:
                    // MinValue and MaxValue cover every representable DateTime, so no date falls
                    // outside the range.
                    report.StartDate = DateTime.MinValue;
                    report.EndDate = DateTime.MaxValue;
                    break;

                case ReportFilterDateTypes.CurrentMonth:
                    // End is computed from StartDate, one month ahead less a day, giving the
                    // month's last day whether it has 28, 29, 30 or 31 days.
                    report.StartDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                    report.EndDate = report.StartDate.AddMonths(1).AddDays(-1);
                    break;

                case ReportFilterDateTypes.CurrentYear:
                    report.StartDate = new DateTime(DateTime.Today.Year, 1, 1);
                    // One year ahead less a day lands on the 31st of December of the same year.
                    report.EndDate = report.StartDate.AddYears(1).AddDays(-1);
                    break;

                case ReportFilterDateTypes.Last12Months:
                    // EndDate is set first because StartDate is derived from it; AddMonths keeps
                    // the day of month and clamps when needed, so a 29th of February twelve months
                    // back becomes the 28th.
                    report.EndDate = DateTime.Today;
                    report.StartDate = report.EndDate.AddMonths(-12);
                    break;

                // The 24-, 36-, 48- and 60-month cases repeat the 12-month pattern with a larger
                // offset.
                case ReportFilterDateTypes.Last24Months:
                    report.EndDate = DateTime.Today;
                    report.StartDate = report.EndDate.AddMonths(-24);
                    break;

                case ReportFilterDateTypes.Last36Months:
                    report.EndDate = DateTime.Today;
                    report.StartDate = report.EndDate.AddMonths(-36);
                    break;

                case ReportFilterDateTypes.Last48Months:
                    report.EndDate = DateTime.Today;
                    report.StartDate = report.EndDate.AddMonths(-48);
                    break;

                case ReportFilterDateTypes.Last60Months:
                    report.EndDate = DateTime.Today;
                    report.StartDate = report.EndDate.AddMonths(-60);
                    break;

                case ReportFilterDateTypes.MonthToDate:
                    report.EndDate = DateTime.Today;
                    // Start is rebuilt from EndDate's year and month, so the range runs from the
                    // 1st to today, and on the 1st both bounds are equal.
                    report.StartDate = new DateTime(report.EndDate.Year, report.EndDate.Month, 1);
                    break;

                case ReportFilterDateTypes.PreviousMonth:
                    // Going back a month from the 1st of January rolls into December of the
                    // previous year; the end is that month's last day.
                    report.StartDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
                    report.EndDate = report.StartDate.AddMonths(1).AddDays(-1);
                    break;

                case ReportFilterDateTypes.PreviousYear:
                    report.StartDate = new DateTime(DateTime.Today.Year, 1, 1).AddYears(-1);
                    report.EndDate = report.StartDate.AddYears(1).AddDays(-1);
                    break;

                case ReportFilterDateTypes.YearToDate:
                    // On the 1st of January start and end are the same day.
                    report.StartDate = new DateTime(DateTime.Today.Year, 1, 1);
                    report.EndDate = DateTime.Today;
                    break;

                case ReportFilterDateTypes.Next30Days:
                    // Starts tomorrow and ends 30 days after that, i.e. 31 days after today, so
                    // today itself is excluded.
                    report.StartDate = DateTime.Today.AddDays(1);
                    report.EndDate = report.StartDate.AddDays(30);
                    break;

                case ReportFilterDateTypes.NextMonth:
                    // From December this rolls into January of the next year.
                    report.StartDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1);
                    report.EndDate = report.StartDate.AddMonths(1).AddDays(-1);
                    break;

                case ReportFilterDateTypes.Last7Days:
                    report.EndDate = DateTime.Today;
                    // StartDate is seven days before EndDate, e.g. the 20th gives the 13th.
                    report.StartDate = report.EndDate.AddDays(-7);
                    break;

                case ReportFilterDateTypes.Today:
                    // The chained assignment gives both bounds the same midnight value.
                    report.StartDate = report.EndDate = DateTime.Today;
                    break;

                case ReportFilterDateTypes.Yesterday:
                    report.StartDate = report.EndDate = DateTime.Today.AddDays(-1);
                    break;
            }
        }

        /// <summary>
        /// Kept per class; ReportColumn's own constant holds 56.
        /// </summary>
        public const short CurrentPackageVersion = 55;

        /// <summary>
        /// List of report types
        /// </summary>
        public static ReportTemplateTypes[] ValidReports = new ReportTemplateTypes[] 
        {
            ReportTemplateTypes.PaymentSummary,
            ReportTemplateTypes.PortfolioExpenses,
            ReportTemplateTypes.PortfolioTransactions,
            ReportTemplateTypes.FinancialSummary
        };

        /// <summary>
        /// Unlike the template fields above, the four properties here are marked Exclude = true in
        /// their Field attributes.
        /// </summary>
        [Field(FieldTypes.Enum, Exclude = true)]
        public Guid SelectedLender { get; set; }

        [Field(FieldTypes.Enum, Exclude = true)]
        public Guid SelectedBorrower { get; set; }

        [Field(FieldTypes.DateTime, Exclude = true)]
        public DateTime StartDate { get; set; }

        [Field(FieldTypes.DateTime, Exclude = true)]
        public DateTime EndDate { get; set; }

        // The names 004's report manager and template import call these by.
        [Field(FieldTypes.Guid, Exclude = true)]
        public Guid Uid { get => ReportTemplateID; set => ReportTemplateID = value; }
        /// <summary>
        /// The aliases have no storage of their own: setting IsVisible changes ShowOnMenu and the
        /// reverse, and the same holds for IndexNo with SortOrder and name with ReportName.
        /// </summary>
        [Field(FieldTypes.Boolean, Exclude = true)]
        public bool IsVisible { get => ShowOnMenu; set => ShowOnMenu = value; }
        [Field(FieldTypes.Int32, Exclude = true)]
        public int IndexNo { get => SortOrder; set => SortOrder = value; }
        [Field(FieldTypes.String, Exclude = true)]
        public string name { get => ReportName; set => ReportName = value; }
    }

}
