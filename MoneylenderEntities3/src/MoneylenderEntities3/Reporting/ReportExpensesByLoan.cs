/*
 * Builds the expense detail report across all loans. compileRows reads every expense and keeps
 * those inside the report dates, sorted by date and then by descending amount. It wraps each
 * expense in a ReportData row together with its loan and servicing borrower and lender. addRows,
 * which needs compileRows to have filled the list first, applies each ReportFilter to those rows
 * and adds them in the same order, since it does not sort again.
 */
using System;
using System.Collections.Generic;
using MoneylenderEntities3.Records;
using Evlatia;
using System.Linq;
using System.Collections.Generic;

namespace MoneylenderEntities3.Reporting {
	/// <summary>
	/// Loan Expense Detail Report covering all loans
	/// Filters: No
	/// </summary>
	public class ReportExpensesByLoan : GeneralDatabaseReport {

		#region Variables

		private List<ReportData> list;

		#endregion

		#region Methods

		private void filterRecords(ReportFilter filter, List<ReportData> records) {
			// Walks backwards so that RemoveAt only shifts entries that have already been checked.
			for(int i = records.Count - 1; i >= 0; i--) {
				if(!filter.FilterPasses(records[i], Report.EndDate)) {
					records.RemoveAt(i);
				}
			}
		}

		protected override void addRows(params ReportFilter[] filters) {
			
			// Apply any passed filters
			foreach(var filter in filters) {
				filterRecords(filter, list);
			}

			// Insert the data rows into the grid
			if(list == null || list.Count < 1)
				return;
			foreach(var l in list) {
				AddDataRow(l);
			}

		}

		protected override void compileRows(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e) {
			list = new List<ReportData>();
			var tempList = data.Read<MoneylenderEntities3.Records.LoanExpense>().OrderBy(xx => xx.ExpenseDate).ThenByDescending(xx => xx.Amount).ToList();
			var end = Report.EndDate;
			// Moves the end forward a day so that expenses at any time on EndDate fall below the
			// exclusive bound. The shift is skipped near DateTime.MaxValue, where AddDays would
			// throw.
			if(end < DateTime.MaxValue.AddDays(-1)) end = end.AddDays(1);
			tempList = tempList.Where(ld => ld.ExpenseDate >= Report.StartDate && ld.ExpenseDate < end).ToList();

			foreach(var item in tempList) {
				var rpt = new ReportData();
				rpt.Expense = item;
				// Creates a fresh accessor for each expense, even when several expenses share a
				// loan.
				var lTxn = new LoanTransactionAccessor(data, item.LoanID);
				rpt.Loan = lTxn.Loan;
				rpt.Borrower = lTxn.ServicingBorrower;
				rpt.Lender = lTxn.ServicingLender;
				list.Add(rpt);
			}

		}

		protected override ReportTextManager CreateTextManager(ReportHeader header) {
			var man = new ReportTextManager(TemplateType.ReportHeaderLoan, data.PortfolioSettings);
			man.Set(header, CurrentLoan.HasValue ? data.Read<MoneylenderEntities3.Records.Loan>(CurrentLoan.Value) : null, data);
			return man;
		}
		#endregion

		#region Sub classes


		/// <summary>
		/// Row type for this report, joining one expense to the loan it belongs to and that loan's
		/// servicing parties.
		/// </summary>
		public class ReportData {

			#region Properties

			public LoanExpense Expense { get; set; }
			public Loan Loan { get; set; }
			public Borrower Borrower { get; set; }
			public Lender Lender { get; set; }

			#endregion

		}

		#endregion

	}

}
