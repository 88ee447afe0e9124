namespace MineDex
{
    /// <summary>
    /// Kinds of index; the byte values may be stored, so existing numbers must not change.
    /// </summary>
    public enum IndexTypes : byte
    {
        None = 0,
        SortedMemoryIndex = 1,
        SortedFileIndex = 2,
        BucketMemoryIndex = 3,

        // Names the callers use for an indexed field (any value but None makes a field indexable).
        Ascending = SortedMemoryIndex, Duplicates = SortedMemoryIndex, Full = SortedMemoryIndex,
        In = SortedMemoryIndex, Index = SortedMemoryIndex, Iterable = SortedMemoryIndex,
        NonUnique = SortedMemoryIndex, ObjectID = SortedMemoryIndex, Plain = SortedMemoryIndex,
        ScopedUnique = SortedMemoryIndex, Secondary = SortedMemoryIndex, Sortable = SortedMemoryIndex,
        Standard = SortedMemoryIndex, Unique = SortedMemoryIndex
    }

    /// <summary>
    /// Requests an index can serve: lookups, single changes, comparisons and ranges, then bulk
    /// loading.
    /// </summary>
    public enum IndexRequestType : byte
    {
        ExactMatch = 0,
        StartsWith = 1,
        Contains = 2,

        Insert = 3,
        Remove = 4,
        Change = 5,

        LessThan = 6,
        LessThanOrEqual = 7,
        GreaterThan = 8,
        GreaterThanOrEqual = 9,
        InclusiveRange = 10,
        ExclusiveRange = 11,

        /// <summary>
        /// BulkInsertComplete is the request that follows a series of BulkInsert requests.
        /// </summary>
        BulkInsert = 12,
        BulkInsertComplete = 13,

        // Names the callers use (the API's search: Greater asks MaximumExclusive, Less asks
        // MinimumExclusive): the field's values above or below the value.
        Exact = ExactMatch,
        MaximumExclusive = GreaterThan, MaximumInclusive = GreaterThanOrEqual,
        MinimumExclusive = LessThan, MinimumInclusive = LessThanOrEqual
    }
}
