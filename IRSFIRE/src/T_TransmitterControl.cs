/*
 * Builds the transmitter "T" record of a FIRE file as one fixed-width text line ending in CRLF.
 * Callers fill the transmitter, company, contact and vendor properties, then call ToFIRE. ToFIRE
 * writes them in a fixed order at set widths through the inherited PAD, BLANK and PadSequence
 * helpers. NumberPayees is written as given; nothing here counts payees.
 */
using System.Text;

namespace IRS_FIRE
{
    public class T_TransmitterControl : AbstractRecord
    {
        public bool PriorYear { get; set; }
        public string TransmittersTIN { get; set; }
        public string TransmitterControlCode { get; set; }
        public bool TestFile { get; set; }
        public bool ForeignEntity { get; set; }
        public string TransmitterName { get; set; }
        public string TransmitterName2 { get; set; }
        public string CompanyName { get; set; }
        public string CompanyName2 { get; set; }
        public string CompanyAddress { get; set; }
        public string CompanyCity { get; set; }
        public string CompanyState { get; set; }
        public string CompanyZip { get; set; }
        public int NumberPayees { get; set; }
        public string ContactName { get; set; }
        public string ContactPhone { get; set; }
        public string ContactEmail { get; set; }
        public bool VendorIndicator { get; set; }
        public string VendorName { get; set; }
        public string VendorAddress { get; set; }
        public string VendorCity { get; set; }
        public string VendorState { get; set; }
        public string VendorZip { get; set; }
        public string VendorContact { get; set; }
        public string VendorPhone { get; set; }
        public bool VendorForeign { get; set; }

        /// <summary>
        /// Column positions come only from the order and widths of the appends, so changing one
        /// shifts every field after it.
        /// </summary>
        public override string ToFIRE()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("T");
            sb.Append(this.PaymentYear.ToString());
            // These flags use letter codes: P for prior year and T for a test file, with a blank
            // when false.
            sb.Append(this.PriorYear ? "P" : " ");
            sb.Append(PAD(this.TransmittersTIN, 9));
            sb.Append(PAD(this.TransmitterControlCode, 5));
            sb.Append(BLANK(7));
            sb.Append(this.TestFile ? "T" : " ");
            sb.Append(this.ForeignEntity ? "1" : " ");
            sb.Append(PAD(this.TransmitterName, 40));
            sb.Append(PAD(this.TransmitterName2, 40));
            sb.Append(PAD(this.CompanyName, 40));
            sb.Append(PAD(this.CompanyName2, 40));
            sb.Append(PAD(this.CompanyAddress, 40));
            sb.Append(PAD(this.CompanyCity, 40));
            sb.Append(PAD(this.CompanyState, 2));
            sb.Append(PAD(this.CompanyZip, 9));
            sb.Append(BLANK(15));
            // The payee count goes through the same 8-wide numeric padding as the record sequence
            // number.
            sb.Append(PadSequence(this.NumberPayees, 8));
            sb.Append(PAD(this.ContactName, 40));
            sb.Append(PAD(this.ContactPhone, 15));
            sb.Append(PAD(this.ContactEmail, 50));
            sb.Append(BLANK(91));
            sb.Append(PadSequence(this.RecordSequenceNumber, 8));
            sb.Append(BLANK(10));
            sb.Append(this.VendorIndicator ? "V" : "I");
            sb.Append(PAD(this.VendorName, 40));
            sb.Append(PAD(this.VendorAddress, 40));
            sb.Append(PAD(this.VendorCity, 40));
            sb.Append(PAD(this.VendorState, 2));
            sb.Append(PAD(this.VendorZip, 9));
            sb.Append(PAD(this.VendorContact, 40));
            sb.Append(PAD(this.VendorPhone, 15));
            sb.Append(BLANK(35));
            // The vendor foreign flag is 1 or blank, like ForeignEntity above.
            sb.Append(this.VendorForeign ? "1" : " ");
            sb.Append(BLANK(8));
            // The CRLF ends the line, so records appended one after another form separate lines.
            sb.Append("\r\n");

            return sb.ToString();
        }
    }

}
