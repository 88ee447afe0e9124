/*
 * Holds one late-fee rule for a loan, keyed to it by LoanID, with a fee type, amount and the dates
 * it applies between. It also turns the rule into display text in three ways.
 * CreateLateFeeTextLabel builds a label and caches it in TextLabel. RetrieveLateFeeSideLabel
 * describes the fee alone. RetrieveLateFeeValueText works out a currency value, taking percent
 * types from the loan's amount-due transactions in LoanContext.
 */
using System;
using System.Linq;
using MineDex;

namespace MoneylenderEntities3.Records
{
	public class LoanLateFeeSetting
	{
		public const short RecordTypeID = 41;

		[DataField(FieldTypes.Guid)]
		public Guid LateFeeID { get; set; }
		[DataField(FieldTypes.ForeignKey, IndexType=IndexTypes.Standard)]
		public Guid LoanID { get; set; }
		public double FeeAmount { get; set; }
		[DataField(FieldTypes.Enum)]
		public LateFeeTypes FeeType { get; set; }
		public DateTime EffectiveDate { get; set; }
		/// <summary>
		/// Defaults to DateTime.MaxValue, so a rule with no end date stays open-ended.
		/// </summary>
		public DateTime FinalDate { get; set; } = DateTime.MaxValue;
		public DateTime FinalSettlementLateDate = DateTime.MinValue;
		public double TriggerThreshhold { get; set; }
		[DataField(FieldTypes.Enum)]
		public NoLateFeeIfRegPayment NoLateFeeIfRegPayment { get; set; }
		public int NoLateFeeIfPaymentPercent { get; set; } = 100;
		public int GracePeriod { get; set; } = Int32.MinValue;
		public bool AlwaysEarnsInterest { get; set; }
		public bool FeesAreNotDue { get; set; }

		public string CreateLateFeeTextLabel(NumberFormatter Nf)
		{
			string Text = "";

			// DateTime.MinValue marks a rule that applies from the loan's start.
			if(EffectiveDate == DateTime.MinValue) { Text = "From Start"; }
			else { Text = EffectiveDate.ToString("yyyy-MM-dd"); } 
			
			Text += " - ";
			
			switch(FeeType)
			{
				case LateFeeTypes.PercentOfRegularPayment:
				// Both percent types show FeeAmount as a percentage; every other type shows it as
				// currency.
				case LateFeeTypes.PercentAmountDue: Text += Nf.FormatPercent(FeeAmount) + "%"; break;
				default: Text += Nf.FormatCurrency(FeeAmount); break;
			}

			// Also stores the label in TextLabel, so callers that read TextLabel see a value only
			// after this has run.
			TextLabel = Text + " (" + FeeType.ToString() + ")";

			return TextLabel;
		}

		/// <summary>
		/// Runtime-only value that is excluded from the stored fields and filled by
		/// CreateLateFeeTextLabel.
		/// </summary>
		[RuntimeData]
		[DataField(FieldTypes.String, Exclude = true)]
		public string TextLabel { get; set; }

		public string RetrieveLateFeeTextSideLabel(NumberFormatter nf)
		{
			switch(this.FeeType)
			{
				case LateFeeTypes.FixedAmount: return nf.FormatCurrency(this.FeeAmount);
				case LateFeeTypes.IncrementalIncreasingFee: return nf.FormatCurrency(this.FeeAmount) + " (incremental)";
				case LateFeeTypes.PercentOfRegularPayment: return nf.FormatPercent(this.FeeAmount) + "% of the regular payment amount";
				case LateFeeTypes.PercentAmountDue: return nf.FormatPercent(this.FeeAmount) + "% of the amount due";
				case LateFeeTypes.PerDiemFee: return nf.FormatCurrency(this.FeeAmount) + " (daily)";
				case LateFeeTypes.PerDiemWeekdays: return nf.FormatCurrency(this.FeeAmount) + " (daily)";
				case LateFeeTypes.MonthlyRecurring: return nf.FormatCurrency(this.FeeAmount) + " (monthly)";
				// Any type not listed here yields an empty string.
				default: return "";
			};
		}

		public string RetrieveLateFeeValueText(LoanContext LoanContext)
		{
			if(this.FeeType == LateFeeTypes.PercentOfRegularPayment)
			{
				// Takes the last amount-due transaction on or before the loan's AmountDueDate that
				// came from a payment setting. FeeAmount is a percent, so an amount of 200 at 5
				// gives 200 * 5 / 100 = 10.
				var LastAmountDueTrans = LoanContext.GetTransactions(AccountType.AmountDue).LastOrDefault(NLTT => NLTT.TransactionDate <= LoanContext.Loan.AmountDueDate && NLTT.SourceRecordType == RecordID.LoanPaymentSetting);

				if(LastAmountDueTrans == null) return LoanContext.Portfolio.PortfolioSettings.FormatCurrency(0);

				return LoanContext.Portfolio.PortfolioSettings.FormatCurrency(LastAmountDueTrans.Amount * this.FeeAmount / 100);
			}
			else if(this.FeeType == LateFeeTypes.PercentAmountDue)
			{
				var LastAmountDueTrans = LoanContext.GetTransactions(AccountType.AmountDue).LastOrDefault(NLTT => NLTT.TransactionDate <= LoanContext.Loan.AmountDueDate && NLTT.SourceRecordType == RecordID.LoanPaymentSetting);

				if(LastAmountDueTrans == null) return LoanContext.Portfolio.PortfolioSettings.FormatCurrency(0);

				// Uses the account balance rather than the transaction amount, clamped at zero.
				// For example, a balance of -50 gives 0, not a negative fee.
				return LoanContext.Portfolio.PortfolioSettings.FormatCurrency(Math.Max(0,LastAmountDueTrans.AccountBalance * this.FeeAmount / 100));
			}

			// Fixed, incremental, daily and monthly types show FeeAmount itself as currency.
			return LoanContext.Portfolio.PortfolioSettings.FormatCurrency(this.FeeAmount);
		}

	}
}
