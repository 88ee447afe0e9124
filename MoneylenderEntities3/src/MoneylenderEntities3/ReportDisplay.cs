using System;
using System.Drawing;
using System.Linq;
using MoneylenderEntities3.Records;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace MoneylenderEntities3
{
    /// <summary>
    /// A report chained to a template, printed after the template's pages: its title and period,
    /// a line of column headings, one line per report row and the totals line. It is drawn on PDF
    /// pages for a PDF, or built as a WPF flow document for printing and preview.
    /// </summary>
    public class ReportDisplay
    {
        private readonly ReportTemplate report;
        private readonly IPortfolioAccess portfolio;
        private ReportRun run;
        private ReportTitlePages titles;
        private string heading;
        private string subheading;
        // The flow document, kept untyped so that this class loads where WPF is not installed.
        private object reportDocument;

        /// <summary>
        /// The loan a loan report is run for (Guid.Empty for the whole portfolio).
        /// </summary>
        public Guid CurrentLoan { get; set; }

        private ReportDisplay(ReportTemplate report, IPortfolioAccess portfolio)
        {
            this.report = report;
            this.portfolio = portfolio;
        }

        public static ReportDisplay StartReport(ReportTemplate report, IPortfolioAccess portfolio) => new ReportDisplay(report, portfolio);

        /// <summary>
        /// The paper of the report's print setting, in inches.
        /// </summary>
        public static SizeF GetPageSize(ReportPrinterDefaults defaults, out bool landscape)
        {
            landscape = defaults == ReportPrinterDefaults.LetterLandscape || defaults == ReportPrinterDefaults.LegalLandscape || defaults == ReportPrinterDefaults.A4Landscape;
            SizeF portrait;
            switch (defaults)
            {
                case ReportPrinterDefaults.LegalPortrait:
                case ReportPrinterDefaults.LegalLandscape:
                    portrait = new SizeF(8.5f, 14f);
                    break;
                case ReportPrinterDefaults.A4Portrait:
                case ReportPrinterDefaults.A4Landscape:
                    portrait = new SizeF(210f / 25.4f, 297f / 25.4f);
                    break;
                default:
                    portrait = new SizeF(8.5f, 11f);
                    break;
            }
            return landscape ? new SizeF(portrait.Height, portrait.Width) : portrait;
        }

        /// <summary>
        /// Runs the report once, for the current loan if one is set.
        /// </summary>
        private ReportRun Rows()
        {
            if (run == null)
            {
                run = ReportRun.Create(report.ReportType);
                run.Run(portfolio, report, CurrentLoan == Guid.Empty ? (Guid?)null : CurrentLoan);
            }
            return run;
        }

        /// <summary>
        /// The report's rows, totals and heading (the report is run on first use).
        /// </summary>
        public ReportRun Results => Rows();

        private string Period(ReportTitlePages rp)
        {
            if (rp == null || rp.ReportTarget == DateTime.MinValue)
                return "";
            return rp.ReportTarget.ToShortDateString() + (rp.ReportEnd == DateTime.MaxValue ? "" : " - " + rp.ReportEnd.ToShortDateString());
        }

        /// <summary>
        /// Adds the report's pages to the PDF: half-inch margins, the report's font and size
        /// (Arial 9 when unset), columns of equal width.
        /// </summary>
        public void PrintPDFReport(PdfDocument pdf, ReportTitlePages rp)
        {
            PdfFontResolver.Install();
            ReportRun rows = Rows();
            bool landscape;
            SizeF paper = GetPageSize(report.DefaultPrintSettings, out landscape);
            double margin = 36, pageWidth = paper.Width * 72, pageHeight = paper.Height * 72;
            var font = new XFont(string.IsNullOrEmpty(report.FontFamily) ? "Arial" : report.FontFamily, report.FontSize > 0 ? report.FontSize : 9);
            var bold = new XFont(font.FontFamily.Name, font.Size, XFontStyleEx.Bold);
            double line = font.GetHeight() * 1.2;
            int columns = Math.Max(1, rows.Columns.Length);
            double columnWidth = (pageWidth - 2 * margin) / columns;
            XGraphics g = null;
            double y = 0;

            Action newPage = () =>
            {
                g?.Dispose();
                PdfPage page = pdf.AddPage();
                page.Width = XUnit.FromPoint(pageWidth);
                page.Height = XUnit.FromPoint(pageHeight);
                g = XGraphics.FromPdfPage(page);
                y = margin;
                for (int i = 0; i < rows.Columns.Length; i++)
                    g.DrawString(rows.Columns[i].ColumnHeading ?? "", bold, XBrushes.Black, new XRect(margin + i * columnWidth, y, columnWidth, line), XStringFormats.TopLeft);
                y += line * 1.5;
            };
            Action<object[], XFont> drawLine = (values, f) =>
            {
                if (y + line > pageHeight - margin)
                    newPage();
                for (int i = 0; i < rows.Columns.Length; i++)
                    g.DrawString(rows.FormatValue(rows.Columns[i], values[i]), f, XBrushes.Black, new XRect(margin + i * columnWidth, y, columnWidth, line), XStringFormats.TopLeft);
                y += line;
            };

            newPage();
            g.DrawString(rp?.ReportTitle ?? report.ReportName ?? "", new XFont(font.FontFamily.Name, font.Size * 1.5, XFontStyleEx.Bold), XBrushes.Black, new XRect(margin, margin - line * 2.5, pageWidth - 2 * margin, line * 1.5), XStringFormats.TopLeft);
            g.DrawString(Period(rp), font, XBrushes.Black, new XRect(margin, margin - line, pageWidth - 2 * margin, line), XStringFormats.TopRight);
            foreach (ReportRow row in rows.Rows)
                drawLine(row.Values, font);
            if (rows.Totals.Any(t => t != null))
                drawLine(rows.Totals, bold);
            g.Dispose();
        }

        /// <summary>
        /// Takes the titles the printed report shows.
        /// </summary>
        public void InitializeReportControl(ReportTitlePages rp, bool printing)
        {
            titles = rp;
            reportDocument = null;
        }

        /// <summary>
        /// Sets the heading and the line under it; null keeps the report's title and its period.
        /// </summary>
        public void InitializeReportDocument(string reportHeading, string reportSubheading)
        {
            heading = reportHeading ?? titles?.ReportTitle ?? report.ReportName;
            subheading = reportSubheading ?? Period(titles);
        }

        /// <summary>
        /// Builds the WPF flow document: heading, period and a table of the rows and totals.
        /// </summary>
        public void MakeReportDocument()
        {
            ReportRun rows = Rows();
            var document = new System.Windows.Documents.FlowDocument { FontFamily = new System.Windows.Media.FontFamily(string.IsNullOrEmpty(report.FontFamily) ? "Arial" : report.FontFamily), FontSize = (report.FontSize > 0 ? report.FontSize : 9) * 96d / 72d };
            document.Blocks.Add(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Bold(new System.Windows.Documents.Run(heading ?? report.ReportName))) { FontSize = document.FontSize * 1.5 });
            document.Blocks.Add(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(subheading ?? "")));
            var table = new System.Windows.Documents.Table();
            var group = new System.Windows.Documents.TableRowGroup();
            table.RowGroups.Add(group);
            Action<Func<int, string>, bool> addRow = (text, isBold) =>
            {
                var tableRow = new System.Windows.Documents.TableRow();
                for (int i = 0; i < rows.Columns.Length; i++)
                {
                    System.Windows.Documents.Inline inline = new System.Windows.Documents.Run(text(i));
                    if (isBold)
                        inline = new System.Windows.Documents.Bold(inline);
                    tableRow.Cells.Add(new System.Windows.Documents.TableCell(new System.Windows.Documents.Paragraph(inline)));
                }
                group.Rows.Add(tableRow);
            };
            addRow(i => rows.Columns[i].ColumnHeading ?? "", true);
            foreach (ReportRow row in rows.Rows)
                addRow(i => rows.FormatValue(rows.Columns[i], row.Values[i]), false);
            if (rows.Totals.Any(t => t != null))
                addRow(i => rows.FormatValue(rows.Columns[i], rows.Totals[i]), true);
            document.Blocks.Add(table);
            reportDocument = document;
        }

        public System.Windows.Documents.FlowDocument ReportDocument => (System.Windows.Documents.FlowDocument)reportDocument;
    }
}
