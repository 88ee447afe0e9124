using System;

namespace MoneylenderEntities3.Interop.Metro2
{
  /// <summary>
  /// Marks a segment property as one fixed-width Metro 2 field: how it is written and how many
  /// characters it takes. Metro2ReportBuilder.FormatSegment writes the marked properties in their
  /// declared order; the segments call it Field, Metro2 or Metro2FieldAttribute (see Aliases.cs).
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class FieldAttribute : Attribute
  {
    public FieldAttribute(OutputFormat format, int length)
    {
      Format = format;
      Length = length;
    }

    public OutputFormat Format { get; }

    public int Length { get; }
  }
}
