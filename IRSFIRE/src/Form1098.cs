/*
 * Supplies the mortgage part of a payee record as an AmountsBase. The record builder calls
 * ToAmounts for the amount block and Addendum for the form-specific tail, and ToCodes returns a
 * padded code string. The properties only store values. ToAmounts places five of them (Interest,
 * Points, Refund, MortgageInsurance, MortgagePrincipal) into fixed slots. Addendum writes the two
 * dates, the same-address flag, the two text fields, the property count and the inherited
 * SpecialData, then ends with CRLF.
 */
using System;
using System.Linq;
using System.Text;

namespace IRS_FIRE
{
    public class Form1098 : AmountsBase
    {
        private double _Interest = 0;
        private double _Points = 0;
        private double _Refund = 0;
        private double _MortgageInsurance = 0;
        private double _MortgagePrincipal = 0;
        /// <summary>
        /// Neither date is initialized, so an unset date stays at DateTime's default value, and
        /// that value is what Addendum passes to DateToSumString.
        /// </summary>
        private DateTime _OriginationDate;
        private DateTime _OwnershipDate;
        private bool _PropertySameAddress = false;
        /// <summary>
        /// Both text fields start as null, so SpacePad receives null in Addendum unless they are
        /// set.
        /// </summary>
        private string _AltPropertyAddress = null;
        private string _Other = null;
        /// <summary>
        /// Written in Addendum through NumberPad at width 4.
        /// </summary>
        private int _PropertyCount;

        /// <summary>
        /// Number of Mortgaged Properties.
        /// </summary>
        public int PropertyCount
        {
            get 
            {
                return _PropertyCount;
            }
            set
            {
                _PropertyCount = value;
            }
        }
        /// <summary>
        /// Indicates that the property address is the same as the payee address.
        /// </summary>
        public bool PropertySameAddress
        {
            get 
            {
                return _PropertySameAddress;
            }
            set
            {
                _PropertySameAddress = value;
            }
        }
        /// <summary>
        /// Origination Date for the loan. 
        /// </summary>
        public DateTime OriginationDate
        {
            get
            {
                return _OriginationDate;
            }
            set
            {
                _OriginationDate = value;
            }
        }
        /// <summary>
        /// Refund for the loan.
        /// </summary>
        public double Refund
        {
            get
            {
                return _Refund;
            }
            set
            {
                _Refund = value;
            }
        }
        /// <summary>
        /// Points for the loan.
        /// </summary>
        public double Points
        {
            get
            {
                return _Points;
            }
            set
            {
                _Points = value;
            }
        }
        /// <summary>
        /// Interest for the loan.
        /// </summary>
        public double Interest
        {
            get
            {
                return _Interest;
            }
            set
            {
                _Interest = value;
            }
        }
        /// <summary>
        /// Outstanding Mortgage Principal.
        /// </summary>
        public double MortgagePrincipal
        {
            get
            {
                return _MortgagePrincipal;
            }
            set
            {
                _MortgagePrincipal = value;
            }
        }
        /// <summary>
        /// Mortgage Insurance.
        /// </summary>
        public double MortgageInsurance
        {
            get
            {
                return _MortgageInsurance;
            }
            set
            {
                _MortgageInsurance = value;
            }
        }
        /// <summary>
        /// Alternate Property Address.
        /// </summary>
        public string AltPropertyAddress
        {
            get
            {
                return _AltPropertyAddress;
            }
            set
            {
                _AltPropertyAddress = value;
            }
        }
        /// <summary>
        /// Ownership Date.
        /// </summary>
        public DateTime OwnershipDate
        {
            get
            {
                return _OwnershipDate;
            }
            set
            {
                _OwnershipDate = value;
            }
        }
        /// <summary>
        /// Other text.
        /// </summary>
        public string Other
        {
            get
            {
                return _Other;
            }
            set
            {
                _Other = value;
            }
        }

        /// <summary>
        /// To Codes.
        /// </summary>
        public override string ToCodes()
        {
            // The string is padded to 18, matching the 18 amount fields that ToAmounts writes.
            return FinancialBase.SpacePad("123456", 18);
        }
        /// <summary>
        /// To Amounts.
        /// </summary>
        public override string ToAmounts(int position)
        {
            // Writes exactly 18 amounts, all at the same width position, in a fixed slot order, so
            // moving a line moves that value into another slot. Traced: Interest, Points, Refund
            // and MortgageInsurance fill slots 1 to 4, slot 5 is zero, MortgagePrincipal is slot
            // 6, and slots 7 to 18 are zero.
            StringBuilder sb = new StringBuilder();
            sb.Append(FinancialBase.AmountFormat(this.Interest, position));
            sb.Append(FinancialBase.AmountFormat(this.Points, position));
            sb.Append(FinancialBase.AmountFormat(this.Refund, position));
            sb.Append(FinancialBase.AmountFormat(this.MortgageInsurance, position));
            // Slot 5 is always zero, which keeps MortgagePrincipal in slot 6.
            sb.Append(FinancialBase.AmountFormat(0d, position));
            sb.Append(FinancialBase.AmountFormat(this.MortgagePrincipal, position));
            // Slots 7 through 18 carry no data but are still written so the block keeps its full
            // 18-field length.
            sb.Append(FinancialBase.AmountFormat(0d, position));
            sb.Append(FinancialBase.AmountFormat(0d, position));
            sb.Append(FinancialBase.AmountFormat(0d, position));
            sb.Append(FinancialBase.AmountFormat(0d, position));
            sb.Append(FinancialBase.AmountFormat(0d, position));
            sb.Append(FinancialBase.AmountFormat(0d, position));
            sb.Append(FinancialBase.AmountFormat(0d, position));
            sb.Append(FinancialBase.AmountFormat(0d, position));
            sb.Append(FinancialBase.AmountFormat(0d, position));
            sb.Append(FinancialBase.AmountFormat(0d, position));
            sb.Append(FinancialBase.AmountFormat(0d, position));
            sb.Append(FinancialBase.AmountFormat(0d, position));
            return sb.ToString();
        }
        /// <summary>
        /// Addendum.
        /// </summary>
        public override string Addendum()
        {
            StringBuilder sb = new StringBuilder();

            // The addendum opens with the origination date, then a one-character flag that is "1"
            // when the property address is marked the same as the payee's and blank otherwise.
            sb.Append(FinancialBase.DateToSumString(this.OriginationDate));
            sb.Append(((this.PropertySameAddress) ? "1" : " "));
            sb.Append(FinancialBase.SpacePad(this.AltPropertyAddress, 39));
            sb.Append(FinancialBase.SpacePad(this.Other, 39));
            // 39 spaces of filler sit between Other and the property count.
            sb.Append(FinancialBase.Spaces(39));
            sb.Append(FinancialBase.NumberPad(this.PropertyCount, 4));
            // SpecialData is inherited from AmountsBase and padded to width 49, followed by the
            // ownership date and 18 spaces.
            sb.Append(FinancialBase.SpacePad(this.SpecialData, 49));
            sb.Append(FinancialBase.DateToSumString(this.OwnershipDate));
            sb.Append(FinancialBase.Spaces(18));
            // This CRLF ends the whole payee record, because the record builder appends the
            // addendum last.
            sb.Append("\r\n");

            return sb.ToString();
        }
    }
}
