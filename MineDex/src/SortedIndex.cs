using System;
using System.Linq;

/// <summary>
/// Base of the indexes that keep their values sorted: ranges come from the comparisons, and
/// Close stops the index worker.
/// </summary>
public abstract class SortedIndex : MineDex.Indexer
{
    /// <summary>
    /// values is the pair { low, high }; both ends are included.
    /// </summary>
    protected override Guid[] InclusiveWithin(object values)
    {
        object[] range = (object[])values;
        return GreaterThanOrEqual(range[0]).Intersect(LessThanOrEqual(range[1])).ToArray();
    }

    /// <summary>
    /// values is the pair { low, high }; both ends are left out.
    /// </summary>
    protected override Guid[] ExclusiveWithin(object values)
    {
        object[] range = (object[])values;
        return GreaterThan(range[0]).Intersect(LessThan(range[1])).ToArray();
    }

    public void Close()
    {
        Stop();
    }
}

/// <summary>
/// The number of entries a SortedFileIndex holds, kept by its table index.
/// </summary>
public class RecordList
{
    public long Count { get; set; }
}
