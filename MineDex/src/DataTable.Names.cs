using System;

/// <summary>
/// Names under which the file formats and indexes call the schema's members.
/// </summary>
public partial class DataTable
{
    public string FieldLabel(int index) => GetFieldName(index);

    public string FieldName(int index) => GetFieldName(index);

    public MineDex.FieldTypes FieldType(int index) => GetFieldType(index);

    public int FieldLength(int index) => GetFieldLength(index);

    public MineDex.IndexTypes FieldOptions(int index) => GetIndexType(index);

    /// <summary>
    /// Number of elements a field holds: characters of a Text or Unicode field, bytes of a Binary
    /// field, 1 for the fixed-size types.
    /// </summary>
    public int ArraySize(int index) => GetFieldLength(index) / Math.Max(1, GetStorageLength(GetFieldType(index), 1));

    public int IndexOfField(string fieldName) => GetFieldIndex(fieldName);

    /// <summary>
    /// A field's value as text: Base64 for Binary, empty for null.
    /// </summary>
    public string GetFieldString(MineDex.DynamicRecord row, int index) =>
        GetFieldType(index) == MineDex.FieldTypes.Binary ? Convert.ToBase64String((byte[])row[index] ?? new byte[0]) : Evlatia.Nulls.ToText(row[index]);

    public MineDex.DynamicRecord DeserializeRecord(byte[] data) => ReadRow(data);

    public MineDex.DynamicRecord Deserialize(byte[] data) => ReadRow(data);

    public static object FieldFromBytes(byte[] data, ref int position, MineDex.FieldTypes fieldType, int length) => ReadValue(data, ref position, fieldType, length);

    public static byte[] ToByteArray(object value, MineDex.FieldTypes fieldType, int length) => WriteValue(value, fieldType, length);

    public string TypeName() => Name;

    public short GetTableID() => ID;

    public int UniqueIDField() => KeyField;

    public byte[] RecordToBytes(MineDex.DynamicRecord row) => WritePackedRow(row);

    /// <summary>
    /// The 16 bytes of a record's key.
    /// </summary>
    public byte[] KeyBytes(MineDex.DynamicRecord row) => ((Guid)row[KeyField]).ToByteArray();

    /// <summary>
    /// A record that holds only the key given as 16 bytes, enough to find or delete it.
    /// </summary>
    public MineDex.DynamicRecord RecordFromKeyBytes(byte[] key)
    {
        MineDex.DynamicRecord row = new MineDex.DynamicRecord(this);
        row[KeyField] = new Guid(key);
        return row;
    }
}
