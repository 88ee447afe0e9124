using System.Reflection;
using MineDex;

/// <summary>
/// One column of the portfolio's loan list (Preferences.Columns): a record property, a fixed loan
/// value read by name, or a custom field. The flags choose the display format.
/// </summary>
public class ColumnDefinition
{
    public string ColumnName { get; set; }
    public FieldTypes ColumnType { get; set; }
    public PropertyInfo Property { get; set; }
    public bool IsCurrency { get; set; }
    public bool IsRate { get; set; }
    public bool IsCustom { get; set; }
    public string CustomFieldName { get; set; }
}
