/*
 * Supplies a payee record's amount block and addendum for a form that carries one interest amount.
 * ToAmounts puts Interest in the first of 18 amount slots and zeros in the rest. Addendum writes
 * one indicator flag and SpecialData between fixed runs of spaces, and ToCodes returns a padded
 * code string. The properties only store values, and all formatting happens in the overrides
 * through FinancialBase helpers.
 */
using System.Linq;
using System.Text;

namespace IRS_FIRE
{
    public class Form1098E : AmountsBase
    {
        private double _Interest = 0;
        private bool _OriginationCapitalizationNotIncludedIndicator = false;
        /// <summary>
        /// Interest.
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
        /// Origination / capitalized interest indicator written to the addendum.
        /// </summary>
        public bool OriginationCapitalizationNotIncludedIndicator
        {
            get
            {
                return _OriginationCapitalizationNotIncludedIndicator;
            }
            set
            {
                _OriginationCapitalizationNotIncludedIndicator = value;
            }
        }
        /// <summary>
        /// Addendum.
        /// </summary>
        public override string Addendum()
        {
            // Layout: three blanks, the flag as the fourth character ("1" or blank), 115 spaces,
            // SpecialData at width 60, then 26 spaces; that is 205 characters before the CRLF when
            // SpacePad returns exactly 60.
            StringBuilder sb = new StringBuilder();

            sb.Append(FinancialBase.Spaces(3));
            sb.Append(((this.OriginationCapitalizationNotIncludedIndicator) ? "1" : " "));
            sb.Append(FinancialBase.Spaces(115));
            sb.Append(FinancialBase.SpacePad(this.SpecialData, 60));
            sb.Append(FinancialBase.Spaces(26));
            // The CRLF ends the whole payee record, because the record builder appends the
            // addendum last.
            sb.Append("\r\n");

            return sb.ToString();
        }
        /// <summary>
        /// To Amounts.
        /// </summary>
        public override string ToAmounts(int position)
        {
            // Only slot 1 carries data; the other 17 are zeros written at the same width, so the
            // block has the same 18-field length as Form1098's block.
            StringBuilder sb = new StringBuilder();
            sb.Append(FinancialBase.AmountFormat(this.Interest, position));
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
            sb.Append(FinancialBase.AmountFormat(0d, position));
            sb.Append(FinancialBase.AmountFormat(0d, position));
            sb.Append(FinancialBase.AmountFormat(0d, position));
            sb.Append(FinancialBase.AmountFormat(0d, position));
            sb.Append(FinancialBase.AmountFormat(0d, position));
            return sb.ToString();
        }
        /// <summary>
        /// To Codes.
        /// </summary>
        public override string ToCodes()
        {
            // The code string is padded to 18, the same count as the amount slots ToAmounts
            // writes.
            return FinancialBase.SpacePad("1", 18);
        }
    }
}
