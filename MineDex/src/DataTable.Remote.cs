/// <summary>
/// More names under which the remote record connection (009) calls the schema; a record goes on
/// the network as its packed row.
/// </summary>
public partial class DataTable
{
    public int EndIndex => EndOffset;

    public byte[] ToBytes() => GetSchemaBytes();

    public MineDex.DynamicRecord RecordFromBytes(byte[] data) => ReadPackedRow(data);
}
