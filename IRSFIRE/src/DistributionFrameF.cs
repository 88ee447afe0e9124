using System.Linq;
using System.Text;

namespace IRS_FIRE
{
    /// <summary>
    /// This is the final control record. It is written once, after every payer block, and carries
    /// the total payer and payee counts.
    /// </summary>
    public class DistributionFrameF : FixedLengthCommon
    {
        private int _number_payers;
        private int _number_payees;
        /// <summary>
        /// The number of payers referenced by this control record (may be less than the actual number of
        /// payers in the block of lines Set A - F - B - C) .
        /// </summary>
        public int NumberPayers { get { return _number_payers; } set { _number_payers = value; } }
        /// <summary>
        /// The total number of payees referenced by this control record (may be less than the actual
        /// number of payees in the block of lines Set A - F - B - C).
        /// </summary>
        public int NumberPayees { get { return _number_payees; } set { _number_payees = value; } }

        public override string ToFIRE()
        {
            var fire = new StringBuilder();

            fire.Append("F");
            fire.Append(AlphaNumeric(NumberPayers, 8));
            // This field is always written as 21 zeros.
            fire.Append(AlphaNumeric(0, 21));
            fire.Append(Blank(19));
            // The payee count is padded to 8 digits. Longer counts keep only their rightmost 8
            // digits.
            fire.Append(AlphaNumeric(NumberPayees, 8));
            fire.Append(Blank(442));
            // This record's sequence number is placed after the 442 blanks, in the same layout
            // that the shared helpers use.
            fire.Append(AlphaNumeric(RecordSequenceNumber, 8));
            fire.Append(Blank(241));
            fire.Append("\r\n");

            return fire.ToString();
        }
    }
}
