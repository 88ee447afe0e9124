/*
 * Carries a report's title, description, target and end dates and header template type. Reports
 * pass it to ReportTextManager.Set inside CreateTextManager.
 */
using System;
using MoneylenderEntities3.Records;
using Evlatia;

namespace MoneylenderEntities3.Reporting {
	public class ReportHeader {

		#region Variables

		private string title;
		private string description;
		private DateTime target;
		private DateTime end;
		private TemplateType headerTemplate;

		#endregion

		#region Properties

		public string ReportTitle {
			get { return title; }
			set { title = value; }
		}

		public string ReportDescription {
			get { return description; }
			set { description = value; }
		}

		public DateTime ReportTarget {
			get { return target; }
			set { target = value; }
		}

		public DateTime ReportEnd {
			get { return end; }
			set { end = value; }
		}

		public TemplateType HeaderTemplateType {
			get { return headerTemplate; }
			set { headerTemplate = value; }
		}

		#endregion

	}

}
