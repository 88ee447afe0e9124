using System;
using System.Text;

namespace IRS_FIRE {
	/// <summary>
	/// Amounts for form 1098e.
	/// </summary>
	public class Amounts1098E:BCFAmounts {
		/// <summary>
		/// Only the interest amount and one indicator are carried, because the other amount slots
		/// for this form are always zero.
		/// </summary>
		private double _interest;
		private bool _originationCapitalizationIndicator;

		/// <summary>
		/// Mortgage Interest (boxes 1 and 4-11).
		/// </summary>
		public double Interest {
			get {return _interest;}
			set {_interest=value;}
		}
		/// <summary>
		/// Outgoing Loan Origination Fees Not Paid By Borrower.
		/// </summary>
		public bool OriginationCapitalizationNotIncludedIndicator {
			get {return _originationCapitalizationIndicator;}
			set {_originationCapitalizationIndicator=value;}
		}
		/// <summary>
		/// Return the record type specific portion of the persistent record.
		/// </summary>
		/// <returns>The record type specific portion.</returns>
		public override String Addendum() {
			StringBuilder sbAddendum=new StringBuilder();
			sbAddendum.Append(Record.alignBlank(3));
			// The indicator sits after three leading blanks, so it is the fourth character of the
			// trailing section. True writes "1" and false leaves it blank.
			sbAddendum.Append(OriginationCapitalizationNotIncludedIndicator?"1":" ");	//D
			// The blank runs pad the section to fixed positions. The 3 + 1 + 115 + 60 + 26
			// characters give 205 characters before the CR LF.
			sbAddendum.Append(Record.alignBlank(115));
			// SpecialData gets a 60-character field here, unlike the 49-character field used by
			// Amounts1098.
			sbAddendum.Append(Record.alignChar(SpecialData,60));
			sbAddendum.Append(Record.alignBlank(26));
			sbAddendum.Append("\r\n");	//carriage return line feed
			return sbAddendum.ToString();
		}
		/// <summary>
		/// Cast all amounts into a string.
		/// </summary>
		/// <param name="AmountLength">The number of characters to cast each amount to.</param>
		/// <returns>String containing all amounts.</returns>
		public override string ToAmounts(int AmountLength) {
			StringBuilder sbToAmounts=new StringBuilder();
			sbToAmounts.Append(Record.alignAmount(this.Interest,AmountLength));	//1
			// Slots 2 to 18 are written as zeros so the amount block keeps the same 18-slot layout
			// as every other form.
			sbToAmounts.Append(Record.alignAmount(0,AmountLength));	//2
			sbToAmounts.Append(Record.alignAmount(0,AmountLength));	//3
			sbToAmounts.Append(Record.alignAmount(0,AmountLength));	//4
			sbToAmounts.Append(Record.alignAmount(0,AmountLength));	//5
			sbToAmounts.Append(Record.alignAmount(0,AmountLength));	//6
			sbToAmounts.Append(Record.alignAmount(0,AmountLength));	//7
			sbToAmounts.Append(Record.alignAmount(0,AmountLength));	//8
			sbToAmounts.Append(Record.alignAmount(0,AmountLength));	//9
			sbToAmounts.Append(Record.alignAmount(0,AmountLength));	//10
			sbToAmounts.Append(Record.alignAmount(0,AmountLength));	//11
			sbToAmounts.Append(Record.alignAmount(0,AmountLength));	//12
			sbToAmounts.Append(Record.alignAmount(0,AmountLength));	//13
			sbToAmounts.Append(Record.alignAmount(0,AmountLength));	//14
			sbToAmounts.Append(Record.alignAmount(0,AmountLength));	//15
			sbToAmounts.Append(Record.alignAmount(0,AmountLength));	//16
			sbToAmounts.Append(Record.alignAmount(0,AmountLength));	//17
			sbToAmounts.Append(Record.alignAmount(0,AmountLength));	//18
			return sbToAmounts.ToString();
		}
		/// <summary>
		/// Return the record type flag.
		/// </summary>
		/// <returns>One code on that indicates what amounts are stored in the amounts fields.</returns>
		public override string ToCodes() {
			// The single "1" declares that only amount slot 1 is in use, which matches ToAmounts
			// writing nothing but zeros after it.
			return Record.alignChar("1",16);
		}
	}
}
