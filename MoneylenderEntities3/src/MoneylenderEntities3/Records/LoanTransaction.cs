using System;
using MineDex;

namespace MoneylenderEntities3.Records
{
    /// <summary>
    /// One posting to one loan account (LoanAccount, found by AccountID). AccountBalance is the
    /// account's balance after this posting; TransactionSortableNumber orders the postings of an
    /// account; the source fields name the record that caused it.
    /// </summary>
    public class LoanTransaction
    {
        public const short TemplateID = 37;

        [Field(FieldTypes.Key)]
        public Guid TransactionID { get; set; }

        [Field(FieldTypes.ForeignKey, IndexType = IndexTypes.SortedMemoryIndex)]
        public Guid AccountID { get; set; }

        public double Amount { get; set; }

        public double AccountBalance { get; set; }

        [Field(FieldTypes.Text, Length = 100)]
        public string Description { get; set; }

        public Guid SourceRecordID { get; set; }

        [Field(FieldTypes.Int16)]
        public RecordID SourceRecordType { get; set; }

        public DateTime TransactionDate { get; set; }

        public long TransactionSortableNumber { get; set; }

        /// <summary>
        /// The name some callers use for TransactionDate (not stored separately).
        /// </summary>
        public DateTime Date => TransactionDate;
    }
}
