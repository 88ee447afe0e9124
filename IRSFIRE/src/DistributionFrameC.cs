using System.Linq;
using System.Text;

namespace IRS_FIRE
{
    /// <summary>
    /// Writes the control record that closes one payer's block. It carries that payer's payee
    /// count, its amount totals and its place in the file-wide record sequence.
    /// </summary>
    public class DistributionFrameC : FixedLengthCommon
    {
        private int _number_of_payees;
        private DataRecord _amount_totals;
        /// <summary>
        /// The total number of payees in the set of A-F-C for this proting
        /// </summary>
        public int NumberOfPayees { get { return _number_of_payees; } set { _number_of_payees = value; } }
        /// <summary>
        /// Contains the record totals based on the type of report being submitted
        /// </summary>
        public DataRecord AmountTotals { get { return _amount_totals; } set { _amount_totals = value; } }

        public override string ToFIRE()
        {
            var fire = new StringBuilder();

            // Beging of record          | length | position  | content | format | optional |
            fire.Append("C"); //                   |      1 |   1 -   1 | "C"            | mandatory |

            // Keeps only the rightmost 8 digits, so a count of 123456789 is written as 23456789.
            fire.Append(AlphaNumeric(NumberOfPayees, 8)); //       |      8 |   2 -   9 | total number of payees referenced by this control record (may be 
                                                          // less than the actual number of payees in the entire data format block) | numeric | mandatory |
            fire.Append(Blank(6)); //              |      6 |  10 -  15 | reserved for future use | alphanumeric | mandatory |
            // The length passed here sets the width of the amounts field. It is 18 to match
            // positions 16 to 33.
            fire.Append(AmountTotals.ToAmounts(18)); //      |     18 |  16 -  33 | total determined by field 40 in
                                                  // 1099-LTC and fields 11, 12 and 13 in 1099-Q; otherwise blank | numeric | optional |
            fire.Append(Blank(160)); //            |    160 |  34 - 193 | reserved for future use | alphanumeric | mandatory |
            fire.Append(AlphaNumeric(RecordSequenceNumber, 8)); // |      8 | 194 - 201 | right justified, sequence number | numeric | mandatory |
            fire.Append(Blank(241)); //            |    241 | 202 - 442 | reserved for future use | alphanumeric | mandatory |
            // The fields before the line break add up to 442 characters: 1+8+6+18+160+8+241.
            fire.Append("\r\n"); // All fields must be filled per above map.

            return fire.ToString();
        }
    }
}
