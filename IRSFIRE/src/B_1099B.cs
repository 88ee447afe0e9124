/*
 * Builds one payee record as a single string. ToFIRE writes a leading "B", the inherited
 * PaymentYear, a correction code, the payee's identity and account fields, then hands off to the
 * attached AmountsBase for the amount block and the trailing addendum. The properties only store
 * values with no checks, and all formatting happens in ToFIRE through the FinancialBase padding
 * helpers. Amounts must be assigned before ToFIRE is called. Whatever Addendum returns ends the
 * record, so the subclass chosen for Amounts decides both the form-specific tail and the line
 * ending.
 */
using System;
using System.Linq;
using System.Text;

namespace IRS_FIRE
{
    public class B_1099B : FinancialBase
    {
        /// <summary>
        /// Starts as Original, which ToFIRE has no case for, so a new record writes a blank
        /// correction character.
        /// </summary>
        private CorrectionIndicator _Corrected = CorrectionIndicator.Original;
        private string _NameControl;
        private TinType _TinType;
        private string _TaxpayerID;
        /// <summary>
        /// When true, ToFIRE ignores TinType and TaxpayerID and writes blanks in their place.
        /// </summary>
        private bool _TINBlanked = false;
        private string _AccountNumber;
        private string _OfficeCode;
        /// <summary>
        /// Has no default, so it stays null until set; ToFIRE calls ToAmounts and Addendum on it
        /// and would throw NullReferenceException while it is null.
        /// </summary>
        private AmountsBase _Amounts;
        private bool _ForeignCountryIndicator = false;
        private string _FirstPayeeName;
        private string _SecondPayeeName;
        private string _PayeeAddress;
        private string _PayeeCity;
        private string _PayeeState;
        private string _PayeeZip;
        /// <summary>
        /// Correction Indicator.
        /// </summary>
        public CorrectionIndicator Corrected
        {
            get
            {
                return _Corrected;
            }
            set
            {
                _Corrected = value;
            }
        }
        /// <summary>
        /// Name Control for the Payee.
        /// </summary>
        public string NameControl
        {
            get
            {
                return _NameControl;
            }
            set
            {
                _NameControl = value;
            }
        }
        /// <summary>
        /// Type of the TIN.
        /// </summary>
        public TinType TinType
        {
            get
            {
                return _TinType;
            }
            set
            {
                _TinType = value;
            }
        }
        /// <summary>
        /// TIN for the Payee.
        /// </summary>
        public string TaxpayerID
        {
            get
            {
                return _TaxpayerID;
            }
            set
            {
                _TaxpayerID = value;
            }
        }
        /// <summary>
        /// Is the TIN Blanked out.
        /// </summary>
        public bool TINBlanked
        {
            get
            {
                return _TINBlanked;
            }
            set
            {
                _TINBlanked = value;
            }
        }
        /// <summary>
        /// Account Number for the Filer.
        /// </summary>
        public string AccountNumber
        {
            get
            {
                return _AccountNumber;
            }
            set
            {
                _AccountNumber = value;
            }
        }
        /// <summary>
        /// Office Code for the Filer.
        /// </summary>
        public string OfficeCode
        {
            get
            {
                return _OfficeCode;
            }
            set
            {
                _OfficeCode = value;
            }
        }
        /// <summary>
        /// Amounts for the Object.
        /// </summary>
        public AmountsBase Amounts
        {
            get
            {
                return _Amounts;
            }
            set
            {
                _Amounts = value;
            }
        }
        /// <summary>
        /// Is the Payee Foreign.
        /// </summary>
        public bool ForeignCountryIndicator
        {
            get
            {
                return _ForeignCountryIndicator;
            }
            set
            {
                _ForeignCountryIndicator = value;
            }
        }
        /// <summary>
        /// First Payee Name.
        /// </summary>
        public string FirstPayeeName
        {
            get
            {
                return _FirstPayeeName;
            }
            set
            {
                _FirstPayeeName = value;
            }
        }
        /// <summary>
        /// Second Payee Name.
        /// </summary>
        public string SecondPayeeName
        {
            get
            {
                return _SecondPayeeName;
            }
            set
            {
                _SecondPayeeName = value;
            }
        }
        /// <summary>
        /// Payee Address.
        /// </summary>
        public string PayeeAddress
        {
            get
            {
                return _PayeeAddress;
            }
            set
            {
                _PayeeAddress = value;
            }
        }
        /// <summary>
        /// Payee City.
        /// </summary>
        public string PayeeCity
        {
            get
            {
                return _PayeeCity;
            }
            set
            {
                _PayeeCity = value;
            }
        }
        /// <summary>
        /// Payee State.
        /// </summary>
        public string PayeeState
        {
            get
            {
                return _PayeeState;
            }
            set
            {
                _PayeeState = value;
            }
        }
        /// <summary>
        /// Payee Zip.
        /// </summary>
        public string PayeeZip
        {
            get
            {
                return _PayeeZip;
            }
            set
            {
                _PayeeZip = value;
            }
        }

        /// <summary>
        /// To Fire.
        /// </summary>
        public override string ToFIRE()
        {
            // Fields are appended strictly in sequence with no separators, so a field's place in
            // the record comes only from the widths before it; changing any width or the order
            // shifts every later field.
            StringBuilder B1099 = new StringBuilder();

            B1099.Append("B");
            // Appended with plain ToString and no padding, so its width follows the number itself;
            // a four-digit year takes four characters.
            B1099.Append(this.PaymentYear.ToString());
            // Only SingleOrFirst and Second produce a letter; Original and any other value fall to
            // default and write one blank.
            switch (this.Corrected)
            {
                case CorrectionIndicator.SingleOrFirst:
                    B1099.Append("G");
                    break;
                case CorrectionIndicator.Second:
                    B1099.Append("C");
                    break;
                default:
                    B1099.Append(" ");
                    break;
            }
            B1099.Append(FinancialBase.SpacePad(this.NameControl, 4));
            // Both branches write one type character followed by the 9-width TIN field, so
            // blanking keeps later fields in place; the blanked form is a blank type plus nine
            // spaces.
            if (TINBlanked)
            {
                B1099.Append(" ");
                B1099.Append(FinancialBase.Spaces(9));
            }
            else
            {
                // Only EIN gives type "1" and Unknown a blank. Every other TinType value gives
                // "2".
                if (this.TinType == TinType.EIN)
                {
                    B1099.Append("1");
                }
                else if (this.TinType == TinType.Unknown)
                {
                    B1099.Append(" ");
                }
                else
                {
                    B1099.Append("2");
                }
                B1099.Append(FinancialBase.SpacePad(this.TaxpayerID, 9));
            }
            B1099.Append(FinancialBase.SpacePad(this.AccountNumber, 20));
            B1099.Append(FinancialBase.SpacePad(this.OfficeCode, 4));
            // Ten spaces with no data come before the amount block.
            B1099.Append(FinancialBase.Spaces(10));
            // Each amount is formatted with width 12; both shown AmountsBase subclasses write 18
            // amounts, so the block is 18 fields of that width.
            B1099.Append(Amounts.ToAmounts(12));
            B1099.Append(FinancialBase.Spaces(16));
            // Written as "1" when the payee is marked foreign and as a single blank otherwise.
            B1099.Append((this.ForeignCountryIndicator ? "1" : " "));
            B1099.Append(FinancialBase.SpacePad(this.FirstPayeeName, 40));
            B1099.Append(FinancialBase.SpacePad(this.SecondPayeeName, 40));
            B1099.Append(FinancialBase.SpacePad(this.PayeeAddress, 40));
            // A 40-character run of spaces separates the payee address from the city.
            B1099.Append(FinancialBase.Spaces(40));
            B1099.Append(FinancialBase.SpacePad(this.PayeeCity, 40));
            B1099.Append(FinancialBase.SpacePad(this.PayeeState, 2));
            B1099.Append(FinancialBase.SpacePad(this.PayeeZip, 9));
            B1099.Append(" ");
            // The inherited RecordSequenceNumber goes through NumberPad with width 8, followed by
            // 36 spaces of filler.
            B1099.Append(FinancialBase.NumberPad(this.RecordSequenceNumber, 8));
            B1099.Append(FinancialBase.Spaces(36));
            // Appended last; both shown Addendum implementations end with "\r\n", so this call
            // supplies the line break that ends the record.
            B1099.Append(Amounts.Addendum());

            return B1099.ToString();
        }
    }
}
