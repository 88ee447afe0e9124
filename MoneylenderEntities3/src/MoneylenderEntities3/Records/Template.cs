/*
 * Describes one template as a MineDex record, with Field attributes marking its unique ID,
 * length-limited strings and pseudo-enums, alongside paper and layout measurements, menu
 * placement, and email and PDF options.
 */
using System;
using MineDex;

namespace MoneylenderEntities3.Records
{
    public class Template
    {
        /// <summary>
        /// Static and not readonly, so every instance shares one value and any assignment changes
        /// it for the whole process.
        /// </summary>
        public static short RecordVersion = 33;

        [Field(FieldTypes.Unique)]
        public Guid TemplateID { get; set; }
        /// <summary>
        /// The lowercase name property reads and writes this same value, so the 50-character limit
        /// applies to titles set through either property.
        /// </summary>
        [Field(FieldTypes.String, Length = 50)]
        public string Title { get; set; }
        [Field(FieldTypes.String, Length = 200)]
        public string Description { get; set; }
        [Field(FieldTypes.PseudoEnum)]
        public TemplateType TemplateType { get; set; }
        [Field(FieldTypes.PseudoEnum)]
        public TemplatePaperType PaperType { get; set; }
        public double PaperWidth { get; set; }
        public double PaperHeight { get; set; }
        public bool PaperMetric { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double TopOffset { get; set; }
        public double LeftOffset { get; set; }
        public double HorizontalSpacing { get; set; }
        public double VerticalSpacing { get; set; }
        [Field(FieldTypes.String, Length = 500)]
        public string EmailSubject { get; set; }
        [Field(FieldTypes.String, Length = 5000)]
        public string EmailBody { get; set; }
        public bool ShowOnMenu { get; set; }
        public int MenuOrder { get; set; }
        public bool PortraitLayout { get; set; }
        public bool IsEmailHtml { get; set; }
        public bool PdfPassword { get; set; }
        /// <summary>
        /// Starts as true, so a template whose value is never set attaches the PDF.
        /// </summary>
        public bool AttachPdf { get; set; } = true;

        /// <summary>
        /// The name 004's template import calls the title by.
        /// </summary>
        [Field(FieldTypes.String, Exclude = true)]
        public string name { get => Title; set => Title = value; }
    }
}
