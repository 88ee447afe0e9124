/*
 * Holds settable options for a database file, including its path, identifying values, header and
 * data offsets, logging level and reindex callbacks, with defaults for some of them.
 */
using System;

namespace MineDex
{
    public class DatabaseConfig
    {
        public string FilePath { get; set; }
        public string AppDescriptor { get; set; } = "";
        public int AppVersion { get; set; }
        public Guid FileID { get; set; } = Guid.Empty;
        /// <summary>
        /// StartOfData defaults to HeaderLength plus the 16-byte common header; change both
        /// together.
        /// </summary>
        public long HeaderLength { get; set; } = 100000;
        /// <summary>
        /// Set as the literal 100016, so assigning HeaderLength does not update this value.
        /// </summary>
        public long StartOfData { get; set; } = 100000 + 16;
        /// <summary>
        /// FilePath, this path and the three callbacks below start as null when not assigned.
        /// </summary>
        public string AlternateIndexFile { get; set; }
        public LogVerbosity Logging { get; set; }
        public Procedure BeginReindex { get; set; }
        public Procedure EndReindex { get; set; }
        public UpdateLoad UpdateReindex { get; set; }
    }
}
