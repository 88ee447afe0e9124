/*
 * Keeps a secondary index in memory that maps comparable field values to record Guids, using
 * RapidIndex for storage and range lookups. Keys arrive one at a time through Add, Change and
 * Remove, or BulkAdd buffers them in two parallel lists that BulkAddComplete loads with one
 * AddBulk call. WriteSecondaryIndex first flushes any buffered pairs, then picks a key serializer
 * from the field type given to the constructor and hands it, with a Guid serializer, to
 * RapidIndex.Save. ReadSecondaryIndex parses keys by the same field type and loads them in bulk.
 * Starts-with, contains and both within searches throw NotSupportedException.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

using MineDex;

class EvlatiaMemoryIndexSortedMemory : EvlatiaIndex
{
    /// <summary>
    /// Sorted store from key values to record IDs; every lookup and both load paths end here.
    /// </summary>
    private RapidIndex<IComparable, Guid> _index;
    /// <summary>
    /// Set at construction and never changed; it selects the key encoding in both
    /// WriteSecondaryIndex and ReadSecondaryIndex, so an index is read with the field type it was
    /// built with.
    /// </summary>
    private FieldTypes _keyType;
    /// <summary>
    /// Parallel to _bulkValues: the key at position i pairs with the Guid at position i until
    /// BulkAddComplete empties both.
    /// </summary>
    private List<IComparable> _bulkKeys = new List<IComparable>();
    private List<Guid> _bulkValues = new List<Guid>();

    public EvlatiaMemoryIndexSortedMemory(FieldTypes keyType)
    {
        this._index = new RapidIndex<IComparable, Guid>();
        this._keyType = keyType;
    }

    public override IndexTypes MyType
    {
        get { return IndexTypes.SortedMemoryIndex; }
    }

    public void WriteSecondaryIndex(BinaryWriter Stream)
    {
        // Buffered bulk pairs are loaded first so the saved index includes them.
        this.EnsureIndexLoaded();
        // Stays null for any field type without a case below, and is passed to Save as it is.
        IndexValueWriter writer = null;
        switch (this._keyType)
        {
            case FieldTypes.Boolean:
                writer = (p, Writer) => Writer.Write(BitConverter.GetBytes((bool)p));
                break;

            case FieldTypes.Byte:
                writer = (p, Writer) => Writer.Write(BitConverter.GetBytes((Byte)p));
                break;

            case FieldTypes.DateTime:
                // DateTime is stored as its 64-bit tick count, so its Kind is not kept.
                writer = (p, Writer) => Writer.Write(BitConverter.GetBytes(((DateTime)p).Ticks));
                break;

            case FieldTypes.Double:
                writer = (p, Writer) => Writer.Write(BitConverter.GetBytes((double)p));
                break;

            case FieldTypes.Decimal:
                writer = (p, Writer) =>
                {
                    // Decimal.GetBits returns four ints (low, mid, high, flags), written one after
                    // another as 16 bytes.
                    var bits = Decimal.GetBits((decimal)p);
                    foreach (var n in bits)
                        Writer.Write(BitConverter.GetBytes(n));
                };
                break;

            case FieldTypes.Int32:
                writer = (p, Writer) => Writer.Write(BitConverter.GetBytes((int)p));
                break;

            case FieldTypes.Int16:
                writer = (p, Writer) => Writer.Write(BitConverter.GetBytes((short)p));
                break;

            case FieldTypes.Int64:
                writer = (p, Writer) => Writer.Write(BitConverter.GetBytes((long)p));
                break;

            case FieldTypes.Key:
            case FieldTypes.ForeignKey:
            case FieldTypes.Guid:
                // Key, ForeignKey and Guid fields share the 16-byte Guid form.
                writer = (p, Writer) => Writer.Write(((Guid)p).ToByteArray());
                break;

            case FieldTypes.Unicode:
            case FieldTypes.Text:
                writer = (p, Writer) =>
                {
                    var data = System.Text.Encoding.UTF8.GetBytes((string)p);
                    // The UTF-8 byte count goes through Evlatia.Common.Compress before the bytes,
                    // so the reader must decode the length the same way.
                    Writer.Write(Evlatia.Common.Compress((uint)data.Length));
                    Writer.Write(data);
                };
                break;
        }

        // The second serializer writes each record ID as its 16 Guid bytes.
        this._index.Save(Stream, writer, (p, Writer) => Writer.Write(((Guid)p).ToByteArray()));
    }

    public void ReadSecondaryIndex(BinaryReader Stream)
    {
        // The stream starts with a 64-bit pair count; each pair is a key in the field type's
        // encoding followed by a 16-byte record ID.
        var count = Stream.ReadInt64();
        // Keys and IDs are gathered into parallel arrays so the whole set enters the index with
        // one AddBulk call.
        var keys = new IComparable[count];
        var values = new Guid[count];

        for (long i = 0; i < count; i++)
        {
            // A field type with no case leaves keys[i] null but still reads the 16 ID bytes below.
            switch (this._keyType)
            {
                case FieldTypes.Boolean:
                    keys[i] = Stream.ReadBoolean();
                    break;

                case FieldTypes.Byte:
                    keys[i] = (byte)Stream.ReadInt16();
                    break;

                case FieldTypes.DateTime:
                    keys[i] = new DateTime(Stream.ReadInt64());
                    break;

                case FieldTypes.Double:
                    keys[i] = Stream.ReadDouble();
                    break;

                case FieldTypes.Decimal:
                    // The four ints are rebuilt in GetBits order: low, mid, high, then flags.
                    keys[i] = new decimal(new[] { Stream.ReadInt32(), Stream.ReadInt32(), Stream.ReadInt32(), Stream.ReadInt32() });
                    break;

                case FieldTypes.Key:
                case FieldTypes.ForeignKey:
                case FieldTypes.Guid:
                    keys[i] = new Guid(Stream.ReadBytes(16));
                    break;

                case FieldTypes.Int64:
                    keys[i] = Stream.ReadInt64();
                    break;

                case FieldTypes.Int32:
                    keys[i] = Stream.ReadInt32();
                    break;

                case FieldTypes.Int16:
                    keys[i] = Stream.ReadInt16();
                    break;

                case FieldTypes.Unicode:
                case FieldTypes.Text:
                    keys[i] = Stream.ReadString();
                    break;
            }

            values[i] = new Guid(Stream.ReadBytes(16));
        }

        this._index.AddBulk(keys, values);
    }

    protected override Guid[] Find(object Value)
    {
        // Value must implement IComparable, here and in every lookup and update below, or the cast
        // throws InvalidCastException.
        return this._index.GetValuesBetween((IComparable)Value);
    }

    protected override Guid[] StartsWith(object Value)
    {
        throw new NotSupportedException("Index searches that start witha  value are not impletmented.");
    }

    protected override Guid[] Contains(object Value)
    {
        throw new NotSupportedException("Index search for contains is not supported.");
    }

    protected override Guid[] LessThan(object Value)
    {
        return this._index.GetValuesLessThan((IComparable)Value);
    }

    protected override Guid[] GreaterThan(object Value)
    {
        return this._index.GetValuesGreaterThan((IComparable)Value);
    }

    protected override Guid[] InclusiveWithin(object Value)
    {
        throw new NotSupportedException();
    }

    protected override Guid[] ExclusiveWithin(object Value)
    {
        throw new NotSupportedException();
    }

    protected override void Add(object Key, Guid Value)
    {
        this._index.Add((IComparable)Key, Value);
    }

    protected override void Change(object Key, Guid ID)
    {
        this._index.RemoveValue(ID, (IComparable)Key);
        this._index.Add((IComparable)Key, ID);
    }

    /// <summary>
    /// Nothing to prepare here: the RapidIndex is already built in the constructor.
    /// </summary>
    protected override void StartUp()
    {
    }

    protected override Guid[] LessThanOrEqual(object Value)
    {
        return this._index.GetValuesLessThanEqualTo((IComparable)Value);
    }

    protected override Guid[] GreaterThanOrEqual(object Value)
    {
        return this._index.GetValuesGreaterThanEqualTo((IComparable)Value);
    }

    /// <summary>
    /// Loads bulk pairs that were buffered but not yet loaded.
    /// </summary>
    private void EnsureIndexLoaded()
    {
        // Only flushes when something is buffered, so a save with nothing pending skips AddBulk.
        if (this._bulkKeys.Count > 0)
            BulkAddComplete();
    }

    protected override void BulkAdd(object Key, Guid Value)
    {
        // Pairs are only buffered here; lookups through _index see them after BulkAddComplete
        // runs.
        this._bulkKeys.Add((IComparable)Key);
        this._bulkValues.Add(Value);
    }

    protected override void BulkAddComplete()
    {
        // ToArray copies the buffers, so clearing them afterwards leaves the loaded pairs in the
        // index.
        this._index.AddBulk(this._bulkKeys.ToArray(), this._bulkValues.ToArray());
        this._bulkKeys.Clear();
        this._bulkValues.Clear();
    }

    protected override void Remove(Guid ID, object Key)
    {
        this._index.RemoveValue(ID, (IComparable)Key);
    }
}
