/*
 * Small interfaces a report can implement to expose its filters: a loan-status option, a target
 * lender, and a date-filter type with start and end dates.
 */
using System;
using System.Windows.Controls;
using MoneylenderEntities3.Records;
using Evlatia;

namespace MoneylenderEntities3.Reporting
{
    public interface IClipLoans
    {
        ReportFilterLoanStatus LoanFilterOption { get; set; }
    }

    public interface IClipLender
    {
        Lender TargetLender { get; set; }
    }

    public interface IReportDateRanger
    {
        ReportFilterDateTypes FilterDates { get; set; }
        DateTime StartDate { get; set; }
        DateTime EndDate { get; set; }
    }
}
