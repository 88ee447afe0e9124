using System;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Reporting;
using Evlatia;

namespace MoneylenderEntities3.Reporting {
	/// <summary>
	/// Holds the period a report covers. StartDate and EndDate are only described as used when
	/// FilterDates is Custom; this interface does not enforce that.
	/// </summary>
	public interface IReportDateRanger {

		/// <summary>
		/// The default value for filtering
		/// </summary>
		ReportFilterDateTypes FilterDates {
			get;
			set;
		}

		/// <summary>
		/// The starting date for the filter to use when it
		/// is set to Custom
		/// </summary>
		DateTime StartDate {
			get;
			set;
		}

		/// <summary>
		/// The ending date for the filter to use when it
		/// is set to Custom
		/// </summary>
		DateTime EndDate {
			get;
			set;
		}

	}

	/// <summary>
	/// Plain holder for the date range. No check keeps StartDate at or before EndDate, so callers
	/// must order them.
	/// </summary>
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
