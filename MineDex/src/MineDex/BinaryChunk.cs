using System;

namespace MineDex
{
    /// <summary>
    /// One block (at most 2000 bytes) of a binary payload stored for another record by
    /// DataConnector.WriteBinary; the blocks of a payload share SourceRecordID and Title.
    /// </summary>
    public class BinaryChunk
    {
        [Field(FieldTypes.Key)]
        public Guid BlockID { get; set; }

        [Field(FieldTypes.ForeignKey, IndexType = IndexTypes.SortedMemoryIndex)]
        public Guid SourceRecordID { get; set; }

        [Field(FieldTypes.Text, Length = 50)]
        public string Title { get; set; }

        [Field(FieldTypes.Int64)]
        public long BlockNumber { get; set; }

        [Field(FieldTypes.Int64)]
        public long TotalBlocks { get; set; }

        [Field(FieldTypes.Int64)]
        public long TotalByteLength { get; set; }

        [Field(FieldTypes.Binary, Length = 2000)]
        public byte[] Data { get; set; }
    }
}
