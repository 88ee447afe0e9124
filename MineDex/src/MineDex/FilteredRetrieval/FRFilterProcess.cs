/*
 * A filter process reports its kind, converts itself to and from bytes, and yields record GUIDs
 * from an IRecordAccess source.
 */
using System;
using System.Collections.Generic;

namespace MineDex.FilteredRetrieval
{
    public enum FilterProcessType : byte
    {
        Unknown = 0,
        Combiner = 1,
        Routine = 2
    }

    public interface IFilterProcess
    {
        FilterProcessType ProcessType { get; }

        byte[] Write();

        void Read(byte[] Buffer, ref int Index);

        IEnumerable<Guid> Execute(IRecordAccess Source);
    }
}
