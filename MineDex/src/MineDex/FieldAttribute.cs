using System;

namespace MineDex
{
    /// <summary>
    /// Marks a property as a stored field: its type, its stored length (Text/Binary bytes,
    /// Unicode characters) and its index; Exclude leaves the property out of the table.
    /// Read by DataTable(Type).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FieldAttribute : Attribute
    {
        public FieldAttribute(FieldTypes fieldType)
        {
            FieldType = fieldType;
        }

        public FieldTypes FieldType { get; set; }
        public int Length { get; set; }
        public IndexTypes IndexType { get; set; }
        public bool Exclude { get; set; }
    }
}
