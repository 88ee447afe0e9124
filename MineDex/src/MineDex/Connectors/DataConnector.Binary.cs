using System;
using System.Linq;

namespace MineDex.Connectors
{
    /// <summary>
    /// Reading and deleting the binary payloads that WriteBinary stores as BinaryChunk records.
    /// </summary>
    public partial class DataConnector
    {
        /// <summary>
        /// The payload stored for a record under a title, or null when there is none.
        /// </summary>
        public byte[] ReadBinary(Guid sourceRecordId, string title)
        {
            EnsureChunkTemplate();
            return CombineChunks(Matches<BinaryChunk>(c => c.SourceRecordID == sourceRecordId && c.Title == title).OrderBy(c => c.BlockNumber));
        }

        public void DeleteBinary(Guid sourceRecordId, string title)
        {
            EnsureChunkTemplate();
            foreach (BinaryChunk chunk in Matches<BinaryChunk>(c => c.SourceRecordID == sourceRecordId && c.Title == title))
                Delete(chunk);
        }

        /// <summary>
        /// The chunks are MineDex's own table, so the file gets it on first use.
        /// </summary>
        void EnsureChunkTemplate()
        {
            if (!recordAccess.Templates.ContainsKey(nameof(BinaryChunk)))
                recordAccess.AddTemplate(new DataTable(typeof(BinaryChunk)));
        }
    }
}
