/*
 * Describes one column of a report template: its heading, the definition text it shows, how it is
 * summed and labelled, and its format, alignment and width, linked to its template through
 * ReportTemplateID.
 */
using System;

using MineDex;

namespace MoneylenderEntities3.Records
{
    public class ReportColumn
    {
        public const short CurrentPackageVersion = 56;

        [Field(FieldTypes.Guid)]
        public Guid ReportColumnID {get; set;}

        /// <summary>
        /// The non-unique index on this key lets many columns point at the same ReportTemplate.
        /// </summary>
        [Field(FieldTypes.ForeignKey, IndexType = IndexTypes.NonUnique)]
        public Guid ReportTemplateID { get; set; }

        [Field(FieldTypes.String, Length = 50)]
        public string ColumnHeading { get; set; }

        public int ColumnSortNumber { get; set; }

        [Field(FieldTypes.String, Length = 200)]
        public string ColumnDefinition { get; set; }

        [Field(FieldTypes.Enum)]
        public ReportSummationOption SummationOption { get; set; }

        [Field(FieldTypes.String, Length = 50)]
        public string SummationText { get; set; }

        [Field(FieldTypes.Enum)]
        public ReportColumnFormats Format { get; set; }

        [Field(FieldTypes.Enum)]
        public ReportColumnAlignment Alignment { get; set; }

        public bool IsPrimary { get; set; }

        public int Width { get; set; }

        public override string ToString()
        {
            // Joins heading, the enum name of Format and the definition, e.g. heading "Rate" and
            // definition "X" give "Rate <Format name>: X"; a null heading or definition
            // concatenates as empty text.
            return this.ColumnHeading + " " + this.Format.ToString() + ": " + this.ColumnDefinition;
        }
    }
}
