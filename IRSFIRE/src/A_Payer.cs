/*
 * Builds the payer "A" record of a FIRE file as one fixed-width text line ending in CRLF, and
 * holds the payee records that belong to this payer. Callers set the properties, add B_Payee items
 * to Payees, and then call ToFIRE. ToFIRE writes each field at its set width, in a fixed order,
 * through the inherited PAD, BLANK and PadSequence helpers.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace IRS_FIRE
{
    public class A_Payer : AbstractRecord
    {
        public object PayerSource { get; set; }
        public bool CombinedFedState { get; set; }
        public string TIN { get; set; }
        public string Namecontrol { get; set; }
        public bool LastFiling { get; set; }
        public ReturnTypes ReturnType { get; set; }
        public AmountInfoBlock AmountInfo { get; set; }
        public bool ForeignEntity { get; set; }
        public string FirstPayerName { get; set; }
        public string SecondPayerName { get; set; }
        public bool TransferAgent { get; set; }
        public string PayerShippingAddress { get; set; }
        public string PayerCity { get; set; }
        public string PayerState { get; set; }
        public string PayerZip { get; set; }
        public string PayerPhone { get; set; }

        /// <summary>
        /// This exposes the one readonly list, so callers add payees to it directly; ToFIRE does
        /// not write them.
        /// </summary>
        public List<B_Payee> Payees => payees;

        /// <summary>
        /// The order and widths of the appends are the record layout, so moving or resizing any one
        /// of them shifts every later column. AmountInfo must be set first, because ToCodes is
        /// called on it.
        /// </summary>
        public override string ToFIRE()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("A");
            sb.Append(PaymentYear.ToString());
            sb.Append(CombinedFedState ? "1" : " ");
            sb.Append(BLANK(5));
            sb.Append(PAD(TIN, 9));
            sb.Append(PAD(Namecontrol, 4));
            sb.Append(LastFiling ? "1" : " ");
            sb.Append(ReturnTypeToString(ReturnType));
            sb.Append(PAD(AmountInfo.ToCodes(), 18));
            sb.Append(BLANK(6));
            sb.Append(ForeignEntity ? "1" : " ");
            sb.Append(PAD(FirstPayerName, 40));
            sb.Append(PAD(SecondPayerName, 40));
            sb.Append(TransferAgent ? "1" : "0");  //This is 1 or 0, not 1 or blank
            sb.Append(PAD(PayerShippingAddress, 40));
            sb.Append(PAD(PayerCity, 40));
            sb.Append(PAD(PayerState, 2));
            sb.Append(PAD(PayerZip, 9));
            sb.Append(PAD(PayerPhone, 15));
            sb.Append(BLANK(260));
            sb.Append(PadSequence(RecordSequenceNumber, 8));
            sb.Append(BLANK(241));
            sb.Append("\r\n");

            return sb.ToString();
        }
        /// <summary>
        /// Maps the return type to a two-character field; any value outside the two named members
        /// yields two blanks.
        /// </summary>
        public static string ReturnTypeToString(ReturnTypes rt)
        {
            switch(rt)
            {
                case ReturnTypes.Form_1098:
                    return "3 ";
                case ReturnTypes.Form_1098_E:
                    return "2 ";
                default:
                    return "  ";
            }
        }

        private readonly List<B_Payee> payees = new List<B_Payee>();
    }


    public enum ReturnTypes
    {
        Form_1098,
        Form_1098_E
    }
}
