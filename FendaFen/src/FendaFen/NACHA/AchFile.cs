/*
 * Holds the header settings, status flags and batches of one NACHA ACH file, and turns them into
 * the file's bytes. Render writes the file header record, then numbers the batches from 1 and
 * appends each batch's own records from AchBatch.CreateMessage. It then writes the file control
 * record, with counts and totals summed over all batches, and finally lines of nines to fill out
 * the last ten-line block. The Field attributes give several properties a storage type and, for
 * text, a fixed length that matches its width in the header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MineDex;

namespace FendaFen.NACHA {

    public class AchFile {

        Guid id;
        DateTime dt;
        bool submitted;
        bool confirmed;
        bool safety;
        DateTime dtConfirmed;
        string odfiNumber;
        string originNumber;
        string odfiName;
        string companyName;
        string referenceCode = "";

        /// <summary>
        /// Render walks this list in order, so the order fixes each batch's number and the
        /// transaction offset passed to it.
        /// </summary>
        List<AchBatch> batches = new List<AchBatch>();

        [Field(FieldTypes.GUID)]
        public Guid FileID {
            get { return id; }
            set { id = value; }
        }

        [Field(FieldTypes.DateTime, IndexType = IndexTypes.NonUnique)]
        public DateTime GenerationDate {
            get { return dt; }
            set { dt = value; }
        }

        public bool Submitted {
            get { return submitted; }
            set { submitted = value; }
        }

        public bool Confirmed {
            get { return confirmed; }
            set { confirmed = value; }
        }

        public bool IsSafety {
            get { return safety; }
            set { safety = value; }
        }

        public DateTime DateConfirmed {
            get { return dtConfirmed; }
            set { dtConfirmed = value; }
        }

        [Field(FieldTypes.Blob, Exclude = true)]
        public List<AchBatch> Batches {
            get { return batches; }
            set { batches = value; }
        }

        [Field(FieldTypes.FString, Length = 10)]
        public string OdfiRoutingNumber {
            get { return odfiNumber; }
            set { odfiNumber = value; }
        }

        [Field(FieldTypes.FString, Length = 10)]
        public string BankIssuedOriginNumber {
            get { return originNumber; }
            set { originNumber = value; }
        }

        [Field(FieldTypes.FString, Length = 23)]
        public string OdfiName {
            get { return odfiName; }
            set { odfiName = value; }
        }

        [Field(FieldTypes.FString, Length = 23)]
        public string CompanyName {
            get { return companyName; }
            set { companyName = value; }
        }

        [Field(FieldTypes.FString, Length = 8)]
        public string ReferenceCode {
            get { return referenceCode; }
            set { referenceCode = value; }
        }

        /// <summary>
        /// Render also sets BatchNumber on every batch, so the batch objects are changed by each
        /// call.
        /// </summary>
        public byte[] Render() {
            int batchNumber;
            long hashTotal;
            long creditTotal;
            long debitTotal;

            // Nacha File Format https://www.nacha.org/rules/corporate-credit-or-debit-glossary


            // --------------------- Generate data -------------------

            // --------------------- File Header Record -------------------

            ByteBuffer writer = new ByteBuffer();

            writer.WriteString("101");
            // Immediate destination: a space followed by the routing number, sized to 10 by
            // LeftPad.
            writer.WriteString(AchTransaction.LeftPad(" " + OdfiRoutingNumber, 10));
            // The origin is right-aligned in 10, so a 10-digit company number keeps all its digits.
            writer.WriteString(AchTransaction.LeftPad((BankIssuedOriginNumber ?? "").PadLeft(10), 10));
            writer.Append(AchTransaction.WriteDate(DateTime.Today));
            // Creation time as four digits, hour then minute, each zero-padded to two; 9:05 gives
            // 0905.
            writer.WriteString(DateTime.Now.Hour.ToString("00") + DateTime.Now.Minute.ToString("00"));
            // Under the NACHA layout these are the file ID modifier, record size 094, blocking
            // factor 10 and format code 1, which match the 94-character filler lines and ten-line
            // blocks written at the end.
            writer.WriteString("A" + "094" + "10" + "1");
            writer.WriteString(AchTransaction.LeftPad(OdfiName, 23));
            writer.WriteString(AchTransaction.LeftPad(CompanyName, 23));
            writer.WriteString(AchTransaction.LeftPad(ReferenceCode, 8) );
            writer.WriteString("\r\n");

            // --------------------- BATCH HEADER RECORD CONTENT -------------------

            batchNumber = 1;

            foreach (AchBatch batch in Batches) {
                batch.BatchNumber = batchNumber++;
                // Each batch receives the number of transactions in the batches before it: with
                // batches of 3 and 5 transactions, the first gets 0 and the second gets 3.
                writer.Append(batch.CreateMessage(Batches.TakeWhile(b => b != batch).Sum(b => b.Transactions.Count)));
            }

            // --------------------- File Control Record -------------------

            writer.WriteString("9");
            writer.WriteString(AchTransaction.ZeroPad(Batches.Count, 6));
            // Counts lines on the assumption of 2 for the file header and control records, plus 2
            // and one per transaction for each batch. One batch of 3 transactions gives 2 + 2 + 3
            // = 7 lines, so one block, and the filler loop below then writes 3 lines of nines to
            // reach 10.
            long blockCount = 2;

            foreach (AchBatch batch in Batches) {
                blockCount += 2 + batch.Transactions.Count;
            }

            writer.WriteString(AchTransaction.ZeroPad((long)Math.Ceiling(blockCount / 10.0), 6)); // Number of blocks
            // Entry count is the total of transactions across all batches, in 8 digits.
            writer.WriteString(AchTransaction.ZeroPad(Batches.Sum(z => z.Transactions.Count), 8)); // Record count

            hashTotal = 0;

            foreach (AchBatch batch in Batches) {
                // AddHash adds to the same running total for every batch, so the 10-digit value
                // covers the whole file.
                AchBatch.AddHash(ref hashTotal, batch.Transactions); // Hash
            }

            writer.WriteString(AchTransaction.ZeroPad(hashTotal, 10));

            // Totals are in cents: each amount is rounded to 2 places with decimal.Round's default
            // to-even rule, then multiplied by 100, so 12.345 becomes 12.34 and then 1234. Debits
            // are written first, then credits, 12 digits each.
            writer.WriteString(AchTransaction.ZeroPad(Convert.ToInt64(Batches.Sum(z => (z.Transactions.Where(y => y.Direction == AchDirection.Debit)
                .Sum(y => decimal.Round(y.Amount, 2)*100)))),12));
            writer.WriteString(AchTransaction.ZeroPad(Convert.ToInt64(Batches.Sum(z => (z.Transactions.Where(y => y.Direction == AchDirection.Credit)
                .Sum(y => decimal.Round(y.Amount, 2)*100)))),12));

            // Spaces fill out the rest of the control record before its line ending.
            writer.WriteString(new string(' ', 39) + "\r\n");

            // Filler lines of nines complete the last block of ten lines.
            for (long line = blockCount; line % 10 != 0; line++)
                writer.WriteString(new string('9', 94) + "\r\n");
            return writer.ToArray();
        }
    }
}
