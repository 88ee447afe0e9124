/*
 * Provides the shared base for fixed-width record writers and assembles whole submissions. Each
 * record carries a sequence number and a payment year. An abstract ToFIRE renders one record, and
 * static helpers force text, integers, cent amounts, dates and state codes into exact field
 * widths. FIRE writes the DistributionFrameT record first, then each payer with its payee records
 * and a per-payer C control record, and ends with one F control record. It numbers the records in
 * output order and copies the header's payment year down before each record is rendered. The
 * nested PayeeTotals sums payee amounts for each C record, and a lazily built state table lets
 * Code map state names to postal codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IRS_FIRE
{
    public abstract class FixedLengthCommon
    {
        /// <summary>
        /// FIRE sets this before calling ToFIRE. The C and F writers emit it as an 8-digit field,
        /// so larger numbers keep only their rightmost 8 digits.
        /// </summary>
        private int _rs_number;
        private int _payment_year;
        /// <summary>
        /// The field is static, so the state table is built once and shared by every instance and
        /// by the static Code lookup.
        /// </summary>
        private static List<state> _states;

        /// <summary>
        /// DistributionFrameC and DistributionFrameF each return one fixed-width line ending in
        /// CRLF, and FIRE concatenates the results in call order.
        /// </summary>
        public abstract string ToFIRE();

        public int RecordSequenceNumber { get { return _rs_number; } set { _rs_number = value; } }
        public int PaymentYear { get { return _payment_year; } set { _payment_year = value; } }

        /// <summary>
        /// Returns a left-fitted blank capable string of an exact length
        /// </summary>
        /// <param name="ptext">The source text</param>
        /// <param name="length">The maximum length</param>
        /// <returns></returns>
        public static string Blank(string ptext, int length)
        {
            // Null or empty text yields all spaces, so an absent value still fills its whole field
            // width.
            if (string.IsNullOrEmpty(ptext))
            {
                return new string(' ', length);
            }
            // Longer text is cut to its first length characters, so ("ABCDEF", 4) gives "ABCD",
            // while ("AB", 4) is padded on the right to "AB  ".
            if (ptext.Length >= length)
            {
                return ptext.Substring(0, length);
            }
            return ptext + new string(' ', length - ptext.Length);
        }
        /// <summary>
        /// Returns a zero-fitted numeric string equal to or less than the max length
        /// </summary>
        /// <param name="num"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        public static string AlphaNumeric(int num, int Length)
        {
            string snum = num.ToString();
            // Too many digits keeps only the rightmost Length digits, so (123456789, 8) gives
            // "23456789". Shorter values are zero-filled on the left, so (42, 8) gives "00000042".
            if (snum.Length >= Length)
            {
                return snum.Substring(snum.Length - Length, Length);
            }
            return new string('0', Length - snum.Length) + snum;
        }
        /// <summary>
        /// Rounds down to cents and converts a decimal value to a character only amount.
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string Amount(double amount, int length = 12)
        {
            // Scaling by 100 is done in decimal, and the long cast drops any fraction of a cent
            // toward zero. For example, 12.349 becomes 1234.9, then 1234, and is padded to
            // "000000001234" at the default width of 12.
            string amt = ((long)((decimal)amount * 100)).ToString();
            if (amt.Length >= length)
            {
                return amt.Substring(amt.Length - length, length);
            }
            return new string('0', length - amt.Length) + amt;
        }
        /// <summary>
        /// Returns a specific number of blank characters
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string Blank(int length)
        {
            return new string(' ', length);
        }
        /// <summary>
        /// Converts a date stored as a date to an IRS formatted string of YYYYMMDD
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static string FormatDate(DateTime d)
        {
            // Each part is zero-padded to a fixed width (a 4-digit year and 2-digit month and
            // day), so the result is always 8 characters for years 1 to 9999.
            return d.Year.ToString("0000") + d.Month.ToString("00") + d.Day.ToString("00");
        }

        public static string State(string state)
        {
            // A null or empty state gives a 4-space field.
            if (string.IsNullOrEmpty(state))
            {
                return Blank(4);
            }

            state = state.ToUpper().Replace(" ", "");
            // After uppercasing and removing spaces, the loop drops any character other than A-Z,
            // 0-9, '-' or '&'. It steps i back after each removal so the character shifted into
            // that slot is checked too. For example, "n.y." becomes "N.Y.", then "NY", and is
            // padded to "NY  ".
            for (int i = 0; i < state.Length; i++)
            {
                // Only the first four kept characters are checked, because Blank below truncates
                // to four and anything after them never reaches the output.
                if (i > 3)
                {
                    break;
                }
                var c = state[i];
                if (c < '0' || c > '9')
                {
                    if (c < 'A' || c > 'Z')
                    {
                        if (c != '-' && c != '&')
                        {
                            state = state.Remove(i, 1);
                            i--;
                        }
                    }
                }
            }

            return Blank(state, 4);
        }
        private static List<state> States
        {
            get
            {
                // The table is built on first access and reused afterwards. Entries with an empty
                // Abbrev match only by Full or Code, because Match rejects an empty search string.
                if (_states == null)
                {
                    _states = new List<state>
                    {
                        new state{ Full = @"ALABAMA", Abbrev = "ALA", Code = "AL"},
                        new state{ Full = @"ALASKA", Abbrev = "", Code = "AK"},
                        new state{ Full = @"ARIZONA", Abbrev = "ARIZ", Code = "AZ"},
                        new state{ Full = @"ARKANSAS", Abbrev = "ARK", Code = "AR"},
                        new state{ Full = @"CALIFORNIA", Abbrev = "CALIF", Code = "CA"},
                        new state{ Full = @"COLORADO", Abbrev = "COLO", Code = "CO"},
                        new state{ Full = @"CONNECTICUT", Abbrev = "CONN", Code = "CT"},
                        new state{ Full = @"DELAWARE", Abbrev = "DEL", Code = "DE"},
                        new state{ Full = @"DISTRICT OF COLUMBIA", Abbrev = "DC", Code = "DC"},
                        new state{ Full = @"FLORIDA", Abbrev = "FLA", Code = "FL"},
                        new state{ Full = @"GEORGIA", Abbrev = "GA", Code = "GA"},
                        new state{ Full = @"HAWAII", Abbrev = "", Code = "HI"},
                        new state{ Full = @"IDAHO", Abbrev = "", Code = "ID"},
                        new state{ Full = @"ILLINOIS", Abbrev = "ILL", Code = "IL"},
                        new state{ Full = @"INDIANA", Abbrev = "IND", Code = "IN"},
                        new state{ Full = @"IOWA", Abbrev = "", Code = "IA"},
                        new state{ Full = @"KANSAS", Abbrev = "KANS", Code = "KS"},
                        new state{ Full = @"KENTUCKY", Abbrev = "KY", Code = "KY"},
                        new state{ Full = @"LOUISIANA", Abbrev = "", Code = "LA"},
                        new state{ Full = @"MAINE", Abbrev = "ME", Code = "ME"},
                        new state{ Full = @"MARYLAND", Abbrev = "MD", Code = "MD"},
                        new state{ Full = @"MASSACHUSETTS", Abbrev = "MASS", Code = "MA"},
                        new state{ Full = @"MICHIGAN", Abbrev = "MICH", Code = "MI"},
                        new state{ Full = @"MINNESOTA", Abbrev = "MINN", Code = "MN"},
                        new state{ Full = @"MISSISSIPPI", Abbrev = "MISS", Code = "MS"},
                        new state{ Full = @"MISSOURI", Abbrev = "MO", Code = "MO"},
                        new state{ Full = @"MONTANA", Abbrev = "MONT", Code = "MT"},
                        new state{ Full = @"NEBRASKA", Abbrev = "NEBR", Code = "NE"},
                        new state{ Full = @"NEVADA", Abbrev = "NEV", Code = "NV"},
                        new state{ Full = @"NEW HAMPSHIRE", Abbrev = "NH", Code = "NH"},
                        new state{ Full = @"NEW JERSEY", Abbrev = "NJ", Code = "NJ"},
                        new state{ Full = @"NEW MEXICO", Abbrev = "NMEX", Code = "NM"},
                        new state{ Full = @"NEW YORK", Abbrev = "NY", Code = "NY"},
                        new state{ Full = @"NORTH CAROLINA", Abbrev = "NC", Code = "NC"},
                        new state{ Full = @"NORTH DAKOTA", Abbrev = "", Code = "ND"},
                        new state{ Full = @"OHIO", Abbrev = "", Code = "OH"},
                        new state{ Full = @"OKLAHOMA", Abbrev = "OKLA", Code = "OK"},
                        new state{ Full = @"OREGON", Abbrev = "ORE", Code = "OR"},
                        new state{ Full = @"PENNSYLVANIA", Abbrev = "PENN", Code = "PA"},
                        new state{ Full = @"RHODE ISLAND", Abbrev = "RI", Code = "RI"},
                        new state{ Full = @"SOUTH CAROLINA", Abbrev = "SC", Code = "SC"},
                        new state{ Full = @"SOUTH DAKOTA", Abbrev = "", Code = "SD"},
                        new state{ Full = @"TENNESSEE", Abbrev = "TENN", Code = "TN"},
                        new state{ Full = @"TEXAS", Abbrev = "TEX", Code = "TX"},
                        new state{ Full = @"UTAH", Abbrev = "", Code = "UT"},
                        new state{ Full = @"VERMONT", Abbrev = "VT", Code = "VT"},
                        new state{ Full = @"VIRGINIA", Abbrev = "VA", Code = "VA"},
                        new state{ Full = @"WASHINGTON", Abbrev = "WASH", Code = "WA"},
                        new state{ Full = @"WEST VIRGINIA", Abbrev = "WVA", Code = "WV"},
                        new state{ Full = @"WISCONSIN", Abbrev = "WIS", Code = "WI"},
                        new state{ Full = @"WYOMING", Abbrev = "WYO", Code = "WY"},
                    };
                }
                return _states;
            }
        }
        public static string Code(string searchfor)
        {
            if (searchfor == null)
            {
                return null;
            }
            // Periods are removed and surrounding whitespace trimmed, so "Calif." reaches "CALIF"
            // and " ca " reaches "CA", and both return "CA". Inner spaces stay, so "New York"
            // matches by Full.
            var searched = searchfor.Replace(".", "").Trim().ToUpper();
            // The search runs in table order: the first state whose Full, Abbrev or Code equals
            // the cleaned text wins, and no match returns null.
            foreach (var s in States)
            {
                if (s.Match(searched))
                {
                    return s.Code;
                }
            }
            return null;
        }

        public static string FIRE(DistributionFrameT payee, List<DistributionFrameP> postings)
        {
            var fire = new StringBuilder();

            // Record sequence number must start at 1 not 0.
            int i = 1; 
            // Each i++ hands the next number to the record appended next. For two payers with two
            // payees and one payee, the numbers run: T 1, payer 2, payees 3 and 4, C 5, payer 6,
            // payee 7, C 8, F 9.
            payee.RecordSequenceNumber = i++;
            // This counts payee entries across all postings. An empty postings list gives 0, and
            // the output then holds only the DistributionFrameT and F records.
            payee.NumberPayees = postings.Sum(x => x.Payees.Count);
            // The vendor fields are overwritten with fixed values on every call, replacing
            // anything the caller set on payee.
            payee.VendorName = "Example Software Corporation";
            payee.VendorPhone = "555-555-0100";
            payee.VendorAddress = "100 Main St";
            payee.VendorCity = "Anytown";
            payee.VendorState = "NY";
            payee.VendorZip = "12345";
            payee.VendorContact = "Jane Doe";
            payee.VendorForeign = false;
            payee.PriorYear = false;

            // begin record
            fire.Append(payee.ToFIRE());

            foreach(var payer in postings)
            {
                payer.RecordSequenceNumber = i++;
                // The payment year flows from the DistributionFrameT record to each payer and its
                // payee records, and must be set before ToFIRE reads it.
                payer.PaymentYear = payee.PaymentYear;

                fire.Append(payer.ToFIRE());

                foreach (DistributionFrameD payee_data in payer.Payees)
                {
                    payee_data.RecordSequenceNumber = i++;
                    payee_data.PaymentYear = payee.PaymentYear;

                    fire.Append(payee_data.ToFIRE());
                }
                // The C record follows this payer's payee records and takes the next sequence
                // number. Its count covers only this payer's payees, and its totals take codes and
                // addendum from AmountInfo and sums from the payees' Amounts.
                var CControlRecord = new DistributionFrameC
                {
                    AmountTotals = new PayeeTotals(payer.AmountInfo, payer.Payees.Select(x => x.Amounts)),
                    NumberOfPayees = payer.Payees.Count,
                    PaymentYear = payer.PaymentYear,
                    RecordSequenceNumber = i++
                };
                fire.Append(CControlRecord.ToFIRE());
            }

            // The F record follows the last C record and takes the final sequence number. It
            // counts payers as postings entries and payees across all of them.
            var FControlRecord = new DistributionFrameF
            {
                NumberPayees = postings.Sum(x => x.Payees.Count),
                NumberPayers = postings.Count,
                PaymentYear = payee.PaymentYear,
                RecordSequenceNumber = i++
            };
            fire.Append(FControlRecord.ToFIRE());

            return fire.ToString();
        }

        // The record writers call these helpers under the names of the record bases they were
        // written against; each forwards to the helper above that does the same job.
        public static string PAD(string ptext, int length) => Blank(ptext, length);
        public static string SpacePad(string ptext, int length) => Blank(ptext, length);
        public static string alignChar(string ptext, int length) => Blank(ptext, length);
        public static string BLANK(int length) => Blank(length);
        public static string Spaces(int length) => Blank(length);
        public static string alignBlank(int length) => Blank(length);
        public static string PadSequence(int num, int length) => AlphaNumeric(num, length);
        public static string NumberPad(int num, int length) => AlphaNumeric(num, length);
        public static string alignNumeric(int num, int length) => AlphaNumeric(num, length);
        public static string AmountFormat(double amount, int length) => Amount(amount, length);
        public static string alignAmount(double amount, int length) => Amount(amount, length);
        public static string DateToSumString(DateTime d) => FormatDate(d);
        public static string alignDate(DateTime d) => FormatDate(d);

        /// <summary>
        /// The amount totals of one payer's control record: each of the 18 amount slots is the
        /// sum of that slot over the payer's payee records, so the totals match the B records.
        /// </summary>
        private class PayeeTotals : DataRecord
        {
            /// <summary>
            /// ToCodes and Addendum are forwarded to this record unchanged; only the amounts are
            /// recomputed from the payees.
            /// </summary>
            private readonly DataRecord _form;
            private readonly List<DataRecord> _payees;

            public PayeeTotals(DataRecord form, IEnumerable<DataRecord> payees)
            {
                _form = form;
                // ToList enumerates the payee sequence once, so every ToAmounts call reads the
                // same list.
                _payees = payees.ToList();
            }

            public override string ToCodes() => _form.ToCodes();
            public override string Addendum() => _form.Addendum();
            public override string ToAmounts(int length)
            {
                var sb = new StringBuilder();
                for (int slot = 0; slot < 18; slot++)
                {
                    // Each payee's ToAmounts(length) is read as 18 consecutive numeric fields of
                    // length characters. Slot n starts at n*length and is parsed as a long, summed
                    // across payees, and zero-padded on the left. With length 2 and payees "0102…"
                    // and "0304…", slot 0 is "04" and slot 1 is "06". No payees gives all-zero
                    // slots. A payee string shorter than 18*length, or holding non-digits, makes
                    // Substring or long.Parse throw.
                    long cents = _payees.Sum(p => long.Parse(p.ToAmounts(length).Substring(slot * length, length)));
                    sb.Append(cents.ToString().PadLeft(length, '0'));
                }
                return sb.ToString();
            }
        }

        private class state
        {
            public string Full { get; set; }
            public string Abbrev { get; set; }
            public string Code { get; set; }
            public bool Match(string searched)
            {
                if (string.IsNullOrEmpty(searched) || searched.Length < 1)
                {
                    return false;
                }

                // The comparison is exact and case-sensitive, so callers must pass uppercased text
                // without periods, as Code does.
                if (searched == Full ||
                    searched == Abbrev ||
                    searched == Code)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
