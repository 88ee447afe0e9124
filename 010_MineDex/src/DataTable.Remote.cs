using System;

/// <summary>
/// Names under which the remote record connection (009) calls the schema, and the network form of
/// a record: the packed row, which both ends read and write alike.
/// </summary>
public partial class DataTable
{
    public int EndIndex => EndOffset;

    public string TypeName() => Name;

    public byte[] ToBytes() => GetSchemaBytes();

    public short GetTableID() => ID;

    public int UniqueIDField() => KeyField;

    public byte[] RecordToBytes(MineDex.DynamicRecord record) => WritePackedRow(record);

    public MineDex.DynamicRecord RecordFromBytes(byte[] data) => ReadPackedRow(data);

    /// <summary>
    /// The 16 bytes of the record's key.
    /// </summary>
    public byte[] KeyBytes(MineDex.DynamicRecord record) => ((Guid)record[KeyField]).ToByteArray();

    /// <summary>
    /// A record that holds only the given key, the other fields at their defaults.
    /// </summary>
    public MineDex.DynamicRecord RecordFromKeyBytes(byte[] data)
    {
        var record = new MineDex.DynamicRecord(this);
        record[KeyField] = new Guid(data);
        return record;
    }
}
