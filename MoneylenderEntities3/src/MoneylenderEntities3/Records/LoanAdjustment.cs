/*
 * Holds one adjustment against a loan: its own ID, the owning loan's ID, an account type, an
 * amount, a date, a description and a special marker, each a plain get/set property. Several
 * properties carry MineDex NotNull attributes naming their field type. TextLabel is not derived on
 * read; SetTextLabel must be called after the other values are set, and again after any of them
 * change, or the label goes stale.
 */
using System;
using MineDex;

namespace MoneylenderEntities3.Records
{
	public class LoanAdjustment
	{
		public const short NyxBlockTag = 54;

		private Guid g_AdjustmentID;

		private Guid g_LoanID;

		private AccountType m_Account;

		private double m_Amount;

		private DateTime m_Date;

		private string m_Description;

		private AdjustmentSpecialMarkers m_SpecialMarker;

		private string m_TextLabel;

		[NotNull(FieldTypes.UID)]
		public Guid AdjustmentID
		{
			get
			{
				return g_AdjustmentID;
			}
			set
			{
				g_AdjustmentID = value;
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

		[NotNull(FieldTypes.Enum)]
		public AccountType Account
		{
			get
			{
				return m_Account;
			}
			set
			{
				m_Account = value;
			}
		}

		public double Amount
		{
			get
			{
				return m_Amount;
			}
			set
			{
				m_Amount = value;
			}
		}

		public DateTime AdjustmentDate
		{
			get
			{
				return m_Date;
			}
			set
			{
				m_Date = value;
			}
		}

		[NotNull(FieldTypes.Blob, Length = 50)]
		public string Description
		{
			get
			{
				return m_Description;
			}
			set
			{
				m_Description = value;
			}
		}

		[NotNull(FieldTypes.Enum)]
		public AdjustmentSpecialMarkers SpecialMarker
		{
			get
			{
				return m_SpecialMarker;
			}
			set
			{
				m_SpecialMarker = value;
			}
		}

		/// <summary>
		/// Builds the label from the date as yyyy-MM-dd, the amount as formatted by C, and the
		/// account enum's name, joined by " - ". The description is appended as a fourth part only
		/// when it is non-null and non-empty, so a null or empty description yields three parts.
		/// </summary>
		public void SetTextLabel(Currency C)
		{
			TextLabel = AdjustmentDate.ToString("yyyy-MM-dd") + " - " + C.FormatCurrency(Amount) + " - " + Account.ToString();
			if (Description != null && Description.Length > 0)
			{
				TextLabel = TextLabel + " - " + Description;
			}
		}

		[KeepUndeclared]
		[NotNull(FieldTypes.Blob, Exclude = true)]
		public string TextLabel
		{
			get
			{
				return m_TextLabel;
			}
			set
			{
				m_TextLabel = value;
			}
		}
	}
}
