/*
 * Holds a report's date filter choice and a start and end date as plain settable values behind
 * IReportDateRanger, with no check that the start comes before the end.
 */
using System;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Reporting;
using Evlatia;

namespace MoneylenderEntities3.Reporting {
	public class ReportDateFilter : IReportDateRanger {

		#region Variables

		private ReportFilterDateTypes filterDates;
		private DateTime startDate;
		private DateTime endDate;

		#endregion

		#region Properties

		public ReportFilterDateTypes FilterDates {
			get { return filterDates; }
			set { filterDates = value; }
		}

		public DateTime StartDate {
			get { return startDate; }
			set { startDate = value; }
		}

		public DateTime EndDate {
			get { return endDate; }
			set { endDate = value; }
		}

		#endregion

	}

}
