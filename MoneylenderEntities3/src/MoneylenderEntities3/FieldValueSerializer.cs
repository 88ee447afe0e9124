namespace MoneylenderEntities3
{
    /// <summary>
    /// One value in MineDex's packed form (variable length text), as the loan list rows send
    /// their column values.
    /// </summary>
    public static class FieldValueSerializer
    {
        public static byte[] Serialize(object value, MineDex.FieldTypes fieldType) => DataTable.WritePackedValue(value, fieldType);

        public static object Deserialize(byte[] data, MineDex.FieldTypes fieldType, ref int offset) => DataTable.ReadPackedValue(data, fieldType, ref offset);
    }
}
