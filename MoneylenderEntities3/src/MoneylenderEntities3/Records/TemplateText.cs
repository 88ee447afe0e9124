using System;
using System.Drawing;
using System.Text;
using MineDex;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;

namespace MoneylenderEntities3.Records
{
    /// <summary>
    /// A text box on a template. Its text may hold tags such as &lt;Borrower1FormattedName&gt;,
    /// which are replaced by the document's values when it is drawn, and the control tags
    /// &lt;tab&gt; (a tab), &lt;del&gt; (deletes the next character) and &lt;ldel&gt; (deletes the
    /// previous one).
    /// </summary>
    public class TemplateText : TemplateItem
    {
        public const short RecordVersion = 1;

        [Field(FieldTypes.Key)]
        public Guid TemplateTextID { get; set; }

        /// <summary>
        /// The text with its tags. Text longer than this field is kept as the record's binary
        /// data (see UpdateCorresponingChain).
        /// </summary>
        [Field(FieldTypes.String, Length = 4000)]
        public string Data { get; set; } = "";

        [Field(FieldTypes.String, Length = 100)]
        public string FontFamilyName { get; set; } = "Arial";
        public double FontSize { get; set; } = 10;
        [Field(FieldTypes.Byte)]
        public TemplateFontStyle FontStyle { get; set; }
        public int TextColor { get; set; } = Color.Black.ToArgb();
        [Field(FieldTypes.Byte)]
        public TemplateStringAlignment Alignment { get; set; }
        [Field(FieldTypes.Byte)]
        public TemplateCapitalization Capitalization { get; set; }

        /// <summary>
        /// The document whose tag values the text is filled with when drawn; the text is drawn as
        /// it is without one.
        /// </summary>
        [Field(FieldTypes.Text, Exclude = true)]
        public GraphicsDocumentFormat GraphicsDocumentReference { get; set; }

        public int GetTextColor() => TextColor;
        public void SetTextColor(int argb) => TextColor = argb;
        public string GetSelectedFontFamilyName() => FontFamilyName;
        public void SetSelectedFontFamilyName(string name) => FontFamilyName = name;
        public double GetSelectedFontSize() => FontSize;
        public void SetSelectedFontSize(double points) => FontSize = points;
        public TemplateFontStyle GetSelectedFontStyle() => FontStyle;
        public void SetFontStyle(TemplateFontStyle style) => FontStyle = style;
        public void SetData(string text) => Data = text;

        /// <summary>
        /// Reads the text kept as binary data, when the record has any, in place of Data.
        /// </summary>
        public void UpdateCorresponingChain(IPortfolioAccess portfolio)
        {
            byte[] text = portfolio.readBinary(TemplateTextID, RecordID.TemplateText, nameof(Data));
            if (text != null && text.Length > 0)
                Data = Encoding.UTF8.GetString(text);
        }

        /// <summary>
        /// The text to print: tags replaced, control tags applied and the capitalization set.
        /// </summary>
        public string GetPrintText()
        {
            const char deleteNext = '\u0007', deletePrevious = '\u0008';
            string text = (Data ?? "").Replace("<tab>", "\t").Replace("<del>", deleteNext.ToString()).Replace("<ldel>", deletePrevious.ToString());
            if (GraphicsDocumentReference != null)
                text = GraphicsDocumentReference.Substitute(text);
            var result = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == deleteNext)
                    i++;
                else if (text[i] == deletePrevious)
                {
                    if (result.Length > 0)
                        result.Length--;
                }
                else
                    result.Append(text[i]);
            }
            switch (Capitalization)
            {
                case TemplateCapitalization.Uppercase:
                    return result.ToString().ToUpper();
                case TemplateCapitalization.Lowercase:
                    return result.ToString().ToLower();
            }
            return result.ToString();
        }

        public override void DrawPDF(XGraphics g, PointF DrawAt)
        {
            XRect box = PdfBox(DrawAt);
            DrawPdfFrame(g, box);
            var style = XFontStyleEx.Regular;
            if (FontStyle.HasFlag(TemplateFontStyle.Bold)) style |= XFontStyleEx.Bold;
            if (FontStyle.HasFlag(TemplateFontStyle.Italic)) style |= XFontStyleEx.Italic;
            if (FontStyle.HasFlag(TemplateFontStyle.Underline)) style |= XFontStyleEx.Underline;
            if (FontStyle.HasFlag(TemplateFontStyle.Strikeout)) style |= XFontStyleEx.Strikeout;
            var formatter = new XTextFormatter(g)
            {
                Alignment = Alignment == TemplateStringAlignment.Center ? XParagraphAlignment.Center : Alignment == TemplateStringAlignment.Far ? XParagraphAlignment.Right : XParagraphAlignment.Left
            };
            formatter.DrawString(GetPrintText().Replace("\t", "    "), new XFont(FontFamilyName, FontSize, style), new XSolidBrush(XColor.FromArgb(TextColor)), box, XStringFormats.TopLeft);
        }

        public override void Draw(Graphics g)
        {
            DrawGdiFrame(g);
            using (var font = new Font(FontFamilyName, (float)FontSize, (System.Drawing.FontStyle)FontStyle, GraphicsUnit.Point))
            using (var brush = new SolidBrush(Color.FromArgb(TextColor)))
            using (var format = new StringFormat { Alignment = (StringAlignment)Alignment })
                g.DrawString(GetPrintText(), font, brush, GdiBox(), format);
        }

        public override System.Windows.Controls.Grid Draw(PointF DrawAt)
        {
            var block = new System.Windows.Controls.TextBlock
            {
                Text = GetPrintText(),
                TextWrapping = System.Windows.TextWrapping.Wrap,
                FontFamily = new System.Windows.Media.FontFamily(FontFamilyName),
                FontSize = FontSize * 96d / 72d,
                FontWeight = FontStyle.HasFlag(TemplateFontStyle.Bold) ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal,
                FontStyle = FontStyle.HasFlag(TemplateFontStyle.Italic) ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal,
                Foreground = new System.Windows.Media.SolidColorBrush(WpfColor(TextColor)),
                TextAlignment = Alignment == TemplateStringAlignment.Center ? System.Windows.TextAlignment.Center : Alignment == TemplateStringAlignment.Far ? System.Windows.TextAlignment.Right : System.Windows.TextAlignment.Left
            };
            if (FontStyle.HasFlag(TemplateFontStyle.Underline))
                block.TextDecorations.Add(System.Windows.TextDecorations.Underline);
            if (FontStyle.HasFlag(TemplateFontStyle.Strikeout))
                block.TextDecorations.Add(System.Windows.TextDecorations.Strikethrough);
            return WpfFrame(DrawAt, block);
        }
    }
}
