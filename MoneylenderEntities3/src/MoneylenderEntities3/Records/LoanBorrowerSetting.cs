/*
 * Links one borrower to one loan over a begin and end date, with a primary flag, credit-reporting
 * fields and a statement copy flag, all as plain get/set properties. LoanID and BorrowerID are
 * both marked as ForeignUID with secondary indexing. Several fields start with non-default values,
 * so new instances are not blank: M2ECOACode is "1", both indicator strings are empty, the
 * reporting date is DateTime.MinValue and IncludeOnCreditReport is true.
 */
using System;
using MineDex;

namespace MoneylenderEntities3.Records
{
	public class LoanBorrowerSetting
	{
		public const short NyxBlockTag = 38;

		private Guid g_LoanBorrowerID;

		private Guid g_LoanID;

		private Guid g_BorrowerID;

		private bool m_IsPrimary;

		private DateTime m_DateBeginning;

		private DateTime m_DateEnding;

		/// <summary>
		/// Starts as "1"; the property's Blob attribute declares a length of 1, so values are
		/// expected to be a single character.
		/// </summary>
		private string m_M2ECOACode = "1";

		/// <summary>
		/// Both indicator strings default to empty rather than null, and their properties declare a
		/// length of 2.
		/// </summary>
		private string m_M2ConsumerInformationIndicator = "";

		private string m_M2ReportedConsumerInformationIndicator = "";

		/// <summary>
		/// Defaults to DateTime.MinValue until a reporting date is assigned.
		/// </summary>
		private DateTime m_Metro2ReportingDate = DateTime.MinValue;

		/// <summary>
		/// New settings are included on credit reports unless this is cleared.
		/// </summary>
		private bool m_IncludeOnCreditReport = true;

		private bool m_AlwaysCCBorrowerOnStatements;

		[NotNull(FieldTypes.UID)]
		public Guid LoanBorrowerID
		{
			get
			{
				return g_LoanBorrowerID;
			}
			set
			{
				g_LoanBorrowerID = value;
			}
		}

		[NotNull(FieldTypes.ForeignUID, IndexType = IndexTypes.Secondary)]
		public Guid LoanID
		{
			get
			{
				return g_LoanID;
			}
			set
			{
				g_LoanID = value;
			}
		}

		[NotNull(FieldTypes.ForeignUID, IndexType = IndexTypes.Secondary)]
		public Guid BorrowerID
		{
			get
			{
				return g_BorrowerID;
			}
			set
			{
				g_BorrowerID = value;
			}
		}

		public bool IsPrimary
		{
			get
			{
				return m_IsPrimary;
			}
			set
			{
				m_IsPrimary = value;
			}
		}

		public DateTime DateBeginning
		{
			get
			{
				return m_DateBeginning;
			}
			set
			{
				m_DateBeginning = value;
			}
		}

		public DateTime DateEnding
		{
			get
			{
				return m_DateEnding;
			}
			set
			{
				m_DateEnding = value;
			}
		}

		[NotNull(FieldTypes.Blob, Length = 1)]
		public string M2ECOACode
		{
			get
			{
				return m_M2ECOACode;
			}
			set
			{
				m_M2ECOACode = value;
			}
		}

		[NotNull(FieldTypes.Blob, Length = 2)]
		public string M2ConsumerInformationIndicator
		{
			get
			{
				return m_M2ConsumerInformationIndicator;
			}
			set
			{
				m_M2ConsumerInformationIndicator = value;
			}
		}

		[NotNull(FieldTypes.Blob, Length = 2)]
		public string M2ReportedConsumerInformationIndicator
		{
			get
			{
				return m_M2ReportedConsumerInformationIndicator;
			}
			set
			{
				m_M2ReportedConsumerInformationIndicator = value;
			}
		}

		public DateTime Metro2ReportingDate
		{
			get
			{
				return m_Metro2ReportingDate;
			}
			set
			{
				m_Metro2ReportingDate = value;
			}
		}

		public bool IncludeOnCreditReport
		{
			get
			{
				return m_IncludeOnCreditReport;
			}
			set
			{
				m_IncludeOnCreditReport = value;
			}
		}

		public bool AlwaysCCBorrowerOnStatements
		{
			get
			{
				return m_AlwaysCCBorrowerOnStatements;
			}
			set
			{
				m_AlwaysCCBorrowerOnStatements = value;
			}
		}

		/// <summary>
		/// Gives the begin and end dates as short dates, then "Primary" or "Secondary" from
		/// IsPrimary; the short-date form follows the current culture.
		/// </summary>
		public override string ToString()
		{
			return DateBeginning.ToShortDateString() + " to " + DateEnding.ToShortDateString() + " " + (IsPrimary ? "Primary" : "Secondary");
		}
	}
}
