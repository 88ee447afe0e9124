using System;
using MineDex;

/// <summary>
/// The stored field type for a property type, the same one MineDex gives a property that names
/// none (used for the types of the loan list's columns).
/// </summary>
public static class FieldTypeHelper
{
    public static FieldTypes GetFieldType(Type type)
    {
        return DataTable.GetFieldTypeFor(type);
    }
}
