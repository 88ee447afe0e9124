using System;
using System.Text;

namespace IRS_FIRE {
	/// <summary>
	/// Amounts for form 1098.
	/// </summary>
	public class Amounts1098:BCFAmounts {
		private double _interest;
		private double _points;
		private double _refund;
		private double _mortgageInsurance;
		private double _mortgagePrincipal;
		private DateTime _originationDate;
		private DateTime _ownershipDate;
		private bool _propertySameAddress;
		private string _altPropertyAddress;
		private string _other;
		private int _propertyCount;

		/// <summary>
		/// Mortgage interest amount.
		/// </summary>
		public double Interest {
			get {return _interest;}
			set {_interest=value;}
		}
		/// <summary>
		/// Points amount.
		/// </summary>
		public double Points {
			get {return _points;}
			set {_points=value;}
		}
		/// <summary>
		/// Mortgage overpayment refund.
		/// </summary>
		public double Refund {
			get {return _refund;}
			set {_refund=value;}
		}
		/// <summary>
		/// Mortgage insurance payments amount.
		/// </summary>
		public double MortgageInsurance {
			get {return _mortgageInsurance;}
			set {_mortgageInsurance=value;}
		}
		/// <summary>
		/// Mortgage principal amount.
		/// </summary>
		public double MortgagePrincipal {
			get {return _mortgagePrincipal;}
			set {_mortgagePrincipal=value;}
		}
		/// <summary>
		/// Origination Date.
		/// </summary>
		public DateTime OriginationDate {
			get {return _originationDate;}
			set {_originationDate=value;}
		}
		/// <summary>
		/// Ownership Date.
		/// </summary>
		public DateTime OwnershipDate {
			get {return _ownershipDate;}
			set {_ownershipDate=value;}
		}
		/// <summary>
		/// True if encumbered real estate is also the property securing the mortgage.
		/// </summary>
		public bool PropertySameAddress {
			get {return _propertySameAddress;}
			set {_propertySameAddress=value;}
		}
		/// <summary>
		/// Address of the encumbered real estate.
		/// </summary>
		public string AltPropertyAddress {
			get {return _altPropertyAddress;}
			set {_altPropertyAddress=value;}
		}
		/// <summary>
		/// Other mortgage data.
		/// </summary>
		public string Other {
			get {return _other;}
			set {_other=value;}
		}
		/// <summary>
		/// Property count.
		/// </summary>
		public int PropertyCount {
			get {return _propertyCount;}
			set {_propertyCount=value;}
		}
		/// <summary>
		/// Return the record type flag.
		/// </summary>
		/// <returns>One code on that indicates what amounts are stored in the amounts fields.</returns>
		public override string ToCodes() {
			// Each character names an amount slot this record declares. Widened to 16 so the codes
			// field keeps one fixed width whatever the form.
			return Record.alignChar("123456",16);
		}
		/// <summary>
		/// Cast all amounts into a string.
		/// </summary>
		/// <param name="AmountLength">The number of characters to cast each amount to.</param>
		/// <returns>String containing all amounts.</returns>
		public override string ToAmounts(int AmountLength) {
			StringBuilder sbToAmounts=new StringBuilder();
			// Slot order is positional: the first value lands in amount slot 1, the next in slot 2
			// and so on. Reordering these lines moves amounts into the wrong slots without any
			// error.
			sbToAmounts.Append(Record.alignAmount(this.Interest,AmountLength));	//1
			sbToAmounts.Append(Record.alignAmount(this.Points,AmountLength));		//2
			sbToAmounts.Append(Record.alignAmount(this.Refund,AmountLength));		//3
			sbToAmounts.Append(Record.alignAmount(this.MortgageInsurance,AmountLength));	//4
			// Unused slots are still written as zero amounts so that the block always holds 18
			// slots. With an AmountLength of 12 that is 18 × 12 = 216 characters.
			sbToAmounts.Append(Record.alignAmount(0,AmountLength));	//5
			sbToAmounts.Append(Record.alignAmount(this.MortgagePrincipal,AmountLength));		//6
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
		/// Return the record type specific portion of the persistent record.
		/// </summary>
		/// <returns>The record type specific portion.</returns>
		public override String Addendum() {
			StringBuilder sbAddendum=new StringBuilder();
			// The trailing section is read by position, so each piece must keep its width.
			// Changing one width shifts every later field, including the sequence of blanks at the
			// end.
			sbAddendum.Append(Record.alignDate(this.OriginationDate));	//1
			// Only a true value writes "1". False leaves the position blank rather than writing
			// "0".
			sbAddendum.Append(PropertySameAddress?"1":" ");	//2
			// AltPropertyAddress and Other each get a fixed 39-character field, so longer text has
			// to fit that width.
			sbAddendum.Append(Record.alignChar(this.AltPropertyAddress,39));	//3
			sbAddendum.Append(Record.alignChar(this.Other,39));	//4
			sbAddendum.Append(Record.alignBlank(39));	//5
			// PropertyCount goes into a 4-character numeric field, which fits counts up to 9999.
			sbAddendum.Append(Record.alignNumeric(this.PropertyCount,4));	//6
			sbAddendum.Append(Record.alignChar(this.SpecialData,49));	//7
			sbAddendum.Append(Record.alignDate(this.OwnershipDate));	//8
			sbAddendum.Append(Record.alignBlank(18));
			// Each record ends here with CR LF, so the caller must not add another line break
			// after the addendum.
			sbAddendum.Append("\r\n");	//carriage return line feed
			return sbAddendum.ToString();
		}
	}
}
