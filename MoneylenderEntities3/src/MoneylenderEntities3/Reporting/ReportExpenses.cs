/*
 * Builds the expense detail report for one loan. compileRows runs on a BackgroundWorker and must
 * run before addRows, because it fills the shared list field that addRows later filters and turns
 * into grid rows. compileRows loads the current loan's expenses and keeps those inside the
 * report's start and end dates. addRows applies each ReportFilter, sorts again by date and then by
 * ascending amount, and adds one row per expense. CreateTextManager builds the loan header from
 * the same CurrentLoan.
 */
using System;
using System.Collections.Generic;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Reporting;
using Evlatia;
using System.Linq;

namespace MoneylenderEntities3.Reporting
{
    /// <summary>
    /// Loan Expense Detail Report for a specific loan
    /// Required: Loan
    /// Filters: No
    /// </summary>
public class ReportExpenses : GeneralDatabaseReport
{
    #region Variables

    private List<MoneylenderEntities3.Records.LoanExpense> list;

    #endregion

    #region Methods

    private void filterRecords(ReportFilter filter, List<MoneylenderEntities3.Records.LoanExpense> records)
    {
        // Walks backwards so that RemoveAt only shifts entries that have already been checked.
        for (int i = records.Count - 1; i >= 0; i--)
        {
            if (!filter.FilterPasses(records[i], Report.EndDate))
            {
                records.RemoveAt(i);
            }
        }
    }

    protected override void addRows(ReportFilter[] filters)
    {
        // Apply any passed filters
        foreach (var filter in filters)
        {
            filterRecords(filter, list);
        }

        // Sorts by ascending amount within a date, whereas compileRows sorted descending, so this
        // order is the one the grid shows.
        list = list.OrderBy(xx => xx.ExpenseDate).ThenBy(xx => xx.Amount).ToList();

        // Insert the data rows into the grid
        if (list == null || list.Count < 1) return;
        foreach (var l in list)
        {
            AddDataRow(l);
        }
    }

    protected override void compileRows(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
    {
        list = new List<MoneylenderEntities3.Records.LoanExpense>();
        // With no loan chosen, or an empty Guid, the list stays empty and addRows adds no rows.
        if (!CurrentLoan.HasValue || Guid.Empty.Equals(CurrentLoan.Value)) return;
        list = data.Matches<MoneylenderEntities3.Records.LoanExpense>(xx => xx.LoanID == CurrentLoan.Value).OrderBy(xx => xx.ExpenseDate).ThenByDescending(xx => xx.Amount).ToList();

        // Remove rows not in the range
        var end = Report.EndDate;
        // Makes the end exclusive of the next day: an EndDate at midnight of day D becomes
        // midnight of D+1, so an expense at 14:00 on D passes. The guard skips the shift near
        // DateTime.MaxValue, where AddDays would throw.
        if (end < DateTime.MaxValue.AddDays(-1)) end = end.AddDays(1);
        list = list.Where(xx => xx.ExpenseDate >= Report.StartDate &&
            xx.ExpenseDate < end).ToList();
    }

    protected override ReportTextManager CreateTextManager(ReportHeader header)
    {
        var man = new ReportTextManager(TemplateType.ReportHeaderLoan, data.PortfolioSettings);
        // When no loan is chosen, the header is set with a null loan.
        man.Set(header, CurrentLoan.HasValue ? data.Read<MoneylenderEntities3.Records.Loan>(CurrentLoan.Value) : null, data);
        return man;
    }

    #endregion
}
}
