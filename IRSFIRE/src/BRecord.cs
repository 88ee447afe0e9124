using System;
using System.Text;

namespace IRS_FIRE {

	/// <summary>
	/// BRecord is an IRS defined record.
	/// </summary>
	public class BRecord:Record {

		private string				_nameControl;
		private TinType				_tinType;
		private string				_taxpayerId;
		private bool				_tinBlanked;
		private string				_accountNumber;
		private string				_officeCode;
		private CorrectionIndicator	_correction=CorrectionIndicator.Original;
		private BCFAmounts			_amounts;
		private bool				_foreignCountry;
		private string				_firstPayeeName;
		private string				_secondPayeeName;
		private string				_payeeAddress;
		private string				_payeeCity;
		private string				_payeeState;
		private string				_payeeZip;

		/// <summary>
		/// Record correction indicator.
		/// </summary>
		public CorrectionIndicator Corrected {
			get {return _correction;}
			set {_correction=value;}
		}

		/// <summary>
		/// First four characters of payee last name.
		/// </summary>
		public string NameControl {
			get {return _nameControl;}
			set {_nameControl=value;}
		}

		/// <summary>
		/// Type of tin, EIN, SSN, etc.
		/// </summary>
		public TinType TinType {
			get {return _tinType;}
			set {_tinType=value;}
		}

		/// <summary>
		/// Payee's TIN.
		/// </summary>
		public string TaxpayerID {
			get {return _taxpayerId;}
			set {_taxpayerId=value;}
		}

		/// <summary>
		/// True if Tax payer ID (TIN) is missing.
		/// </summary>
		public bool TINBlanked {
			get {return _tinBlanked;}
			set {_tinBlanked=value;}
		}

		/// <summary>
		/// Payee account number.
		/// </summary>
		public string AccountNumber {
			get {return _accountNumber;}
			set {_accountNumber=value;}
		}

		/// <summary>
		/// Payer office code.
		/// </summary>
		public string OfficeCode {
			get {return _officeCode;}
			set {_officeCode=value;}
		}

		/// <summary>
		/// Amounts for Payee.
		/// </summary>
		public BCFAmounts Amounts {
			get {return _amounts;}
			set {_amounts=value;}
		}

		/// <summary>
		/// True if Payee address is a foreign address.
		/// </summary>
		public bool ForeignCountryIndicator {
			get {return _foreignCountry;}
			set {_foreignCountry=value;}
		}

		/// <summary>
		/// Payee's First name and middle initial.
		/// </summary>
		public string FirstPayeeName {
			get {return _firstPayeeName;}
			set {_firstPayeeName=value;}
		}

		/// <summary>
		/// Payee's second (joint) name. If the filer is filing jointly,Blank otherwise.
		/// </summary>
		public string SecondPayeeName {
			get {return _secondPayeeName;}
			set {_secondPayeeName=value;}
		}

		/// <summary>
		/// Payee's address.
		/// </summary>
		public string PayeeAddress {
			get {return _payeeAddress;}
			set {_payeeAddress=value;}
		}

		/// <summary>
		/// Payee's City.
		/// </summary>
		public string PayeeCity {
			get {return _payeeCity;}
			set {_payeeCity=value;}
		}

		/// <summary>
		/// Payee's state.
		/// </summary>
		public string PayeeState {
			get {return _payeeState;}
			set {_payeeState=value;}
		}

		/// <summary>
		/// Payee's zip code.
		/// </summary>
		public string PayeeZip {
			get {return _payeeZip;}
			set {_payeeZip=value;}
		}

		/// <summary>
		/// Convert a record to an IRS fixed width string.
		/// </summary>
		/// <returns></returns>
		public override String ToFIRE() {
			StringBuilder sbToFIRE=new StringBuilder();
			sbToFIRE.Append("B");
			sbToFIRE.Append(PaymentYear.ToString());
			// Any other value, including Original, leaves this position blank. Only the two
			// correction kinds put a letter here.
			switch(Corrected) {
				case CorrectionIndicator.SingleOrFirst:
					sbToFIRE.Append("G");
					break;
				case CorrectionIndicator.Second:
					sbToFIRE.Append("C");
					break;
				default:
					sbToFIRE.Append(" ");
					break;
			}

			sbToFIRE.Append(Record.alignChar(NameControl,4));
			// A blanked TIN writes one blank for the TIN type plus nine blanks. That keeps the
			// same ten characters as the type flag followed by a 9-character TIN.
			if(TINBlanked) {
				sbToFIRE.Append(" ");
				sbToFIRE.Append(Record.alignBlank(9));
			}
			else {
				// EIN writes "1" and Unknown writes a blank. Every other TinType falls through to
				// "2".
				switch(TinType) {
					case TinType.EIN:
						sbToFIRE.Append("1");
						break;
					case TinType.Unknown:
						sbToFIRE.Append(" ");
						break;
					default:
						sbToFIRE.Append("2");
						break;
				}
				sbToFIRE.Append(Record.alignChar(TaxpayerID,9));
			}
			sbToFIRE.Append(Record.alignChar(AccountNumber,20));
			sbToFIRE.Append(Record.alignChar(OfficeCode,4));
			//10 blank characters before the amounts
			sbToFIRE.Append(Record.alignBlank(10));
			// Amounts must be set before this call, because a null Amounts would fail here and
			// again at the addendum. Each amount is 12 characters wide, so the block is 18 × 12 =
			// 216 characters.
			sbToFIRE.Append(Amounts.ToAmounts(12));
			//16 blank characters after the amounts
			sbToFIRE.Append(Record.alignBlank(16));
			// Only a true value writes "1". A domestic address leaves this position blank.
			sbToFIRE.Append(ForeignCountryIndicator?"1":" ");
			sbToFIRE.Append(Record.alignChar(FirstPayeeName,40));
			sbToFIRE.Append(Record.alignChar(SecondPayeeName,40));
			sbToFIRE.Append(Record.alignChar(PayeeAddress,40));
			//40 blank characters after the Address
			sbToFIRE.Append(Record.alignBlank(40));
			sbToFIRE.Append(Record.alignChar(PayeeCity,40));
			sbToFIRE.Append(Record.alignChar(PayeeState,2));
			sbToFIRE.Append(Record.alignChar(PayeeZip,9));
			// This single blank separates the zip from the sequence number and keeps the later
			// positions fixed.
			sbToFIRE.Append(" ");
			// RecordSequenceNumber comes from the base record and is written as an 8-character
			// numeric field.
			sbToFIRE.Append(Record.alignNumeric(RecordSequenceNumber,8));
			//36 blank characters before the form specific part of the record
			sbToFIRE.Append(Record.alignBlank(36));
			// The form-specific section is appended last and supplies the closing CR LF, so the
			// record's line ending depends on the concrete amounts type.
			sbToFIRE.Append(Amounts.Addendum());
			return(sbToFIRE.ToString());
		}
	}
}
