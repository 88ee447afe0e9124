/*
 * Combines several filter processes into one by taking the union or the intersection of the record
 * ids they return, and stores such trees as bytes. Write emits a process-type byte, a combination
 * byte, a 4-byte child count and then each child's own bytes. Read walks the same layout, creating
 * a combiner or an index routine for each child and letting it consume its part through the shared
 * Offset. Execute runs every child against the same record access and folds their results in list
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MineDex;
using MineDex.FilteredRetrieval;

public class FilterCombiner : IFilterProcess
{
    public List<IFilterProcess> FilterProcesses = new List<IFilterProcess>();

    TableSchema Structure;

    public FilterCombiner(TableSchema TargetStructure)
    {
        Structure = TargetStructure;
    }

    public FilterProcessType ProcessType { get { return FilterProcessType.Combiner; } }

    MineDex.FilteredRetrieval.CombinationType CombinationKind;
    public CombinationType CombinationType
    {
        get { return CombinationKind; }
        set { CombinationKind = value; }
    }

    /// <summary>
    /// Offset must point at this node's type byte, which is skipped here; each child's type byte is
    /// only peeked, because the child's own Read consumes it.
    /// </summary>
    public void Read(byte[] Data, ref int Offset)
    {
        
        FilterProcessType NextType;

        Offset = Offset + 1;

        CombinationType = (CombinationType)Data[Offset++];
        FilterProcesses.Clear();
        // The child count is read with BitConverter in the machine's byte order, the same order
        // Write uses.
        int FilterCount = BitConverter.ToInt32(Data, Offset);
        Offset = Offset + 4;
        for( int i = 0; i < FilterCount; i++ )
        {
            NextType = (FilterProcessType)Data[Offset];
            switch( NextType )
            {
                case FilterProcessType.Combiner:
                    FilterCombiner Combiner = new FilterCombiner(Structure);
                    Combiner.Read( Data, ref Offset);
                    FilterProcesses.Add(Combiner);
                    break;
                case FilterProcessType.Routine:
                    IndexFilterRoutine Routine = new IndexFilterRoutine(Structure);
                    Routine.Read( Data, ref Offset);
                    FilterProcesses.Add(Routine);
                    break;
            }
        }
    }

    /// <summary>
    /// Offset is taken by value, so the caller cannot learn how many bytes the tree used.
    /// </summary>
    public static IFilterProcess Read( TableSchema TargetStructure, byte[] Data, int Offset )
    {
        FilterProcessType NextType = (FilterProcessType)Data[Offset];

        switch (NextType)
        {
            case FilterProcessType.Combiner:
                FilterCombiner Combiner = new FilterCombiner(TargetStructure);
                Combiner.Read(Data, ref Offset);
                return Combiner;
            case FilterProcessType.Routine:
                IndexFilterRoutine Routine = new IndexFilterRoutine(TargetStructure);
                Routine.Read(Data, ref Offset);
                return Routine;
            default:
                throw new Exception("Trying to read a bad filter process type?");
        }
    }

    public byte[] Write()
    {
        TKSBMVBBWQGHLLZBKMCH Writer = new TKSBMVBBWQGHLLZBKMCH();

        Writer.MNKQJZPTNTLCSMWTMSCP((byte)ProcessType);
        Writer.MNKQJZPTNTLCSMWTMSCP((byte)CombinationType);
        // Each child's Write output follows the count in list order, which is the order Read
        // restores.
        Writer.MNKQJZPTNTLCSMWTMSCP(BitConverter.GetBytes(FilterProcesses.Count));

        foreach (IFilterProcess P in FilterProcesses)
        {
            Writer.MNKQJZPTNTLCSMWTMSCP(P.Write());
        }
        return Writer.HHRKFZFMCQXJDVZLZMTC();
    }

    public IEnumerable<Guid> Execute(IRecordAccess Records)
    {
        // A null or empty list gives an empty result instead of failing.
        if (FilterProcesses == null || FilterProcesses.Count < 1) return new List<Guid>();

        // This will prime the set of matches from the first filter.
        System.Collections.Generic.IEnumerable<Guid> Matches = FilterProcesses[0].Execute(Records);

        // Skip the first one, and do an Intersect or an Union depending on what type
        // of Linq operator was performed.
        for (int i = 1; i < FilterProcesses.Count; i++)
        {
            // Union and Intersect also drop duplicate ids; for children returning {a,b,c}, {b,c}
            // and {c,d}, Exclusive yields {c} and Inclusive yields {a,b,c,d}, while any other
            // combination value ignores every child after the first.
            switch ( CombinationType )
            {
                case CombinationType.Inclusive:
                    Matches = Matches.Union( FilterProcesses[i].Execute(Records) );
                    break;
                case CombinationType.Exclusive:
                    Matches = Matches.Intersect(FilterProcesses[i].Execute(Records));
                    break;
                default:
                    break;
            }
        }

        return Matches;
    }
}
