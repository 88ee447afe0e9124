using System;
using System.Drawing;
using MineDex;
using PdfSharp.Drawing;

namespace MoneylenderEntities3.Records
{
    /// <summary>
    /// What the text, shape and image items of a template share: their place on the template
    /// (in 1/96 inch, the WPF unit, whatever the template's paper unit), page, stacking order,
    /// border and fill. Colours are ARGB values; NoColor means none.
    /// </summary>
    public abstract class TemplateItem : ITemplateItem
    {
        /// <summary>
        /// A border or fill colour of this value is not drawn.
        /// </summary>
        public const int NoColor = 0;

        /// <summary>
        /// PDF points per item unit (72 points and 96 units to the inch).
        /// </summary>
        protected const double PointsPerUnit = 72d / 96d;

        [Field(FieldTypes.Index, IndexType = IndexTypes.NonUnique)]
        public Guid TemplateID { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public int BorderColor { get; set; } = NoColor;
        public int FillColor { get; set; } = NoColor;
        public double BorderThickness { get; set; }
        public int ZOrder { get; set; }
        public int PageNumber { get; set; } = 1;

        /// <summary>
        /// The item's box on a PDF page, in points, with its template cell starting at drawAt.
        /// </summary>
        protected XRect PdfBox(PointF drawAt)
        {
            return new XRect((drawAt.X + Left) * PointsPerUnit, (drawAt.Y + Top) * PointsPerUnit, Width * PointsPerUnit, Height * PointsPerUnit);
        }

        protected XPen PdfBorder() => BorderColor == NoColor || BorderThickness <= 0 ? null : new XPen(XColor.FromArgb(BorderColor), BorderThickness * PointsPerUnit);

        protected XBrush PdfFill() => FillColor == NoColor ? null : new XSolidBrush(XColor.FromArgb(FillColor));

        /// <summary>
        /// Fills and outlines the item's box, as far as it has a fill and a border.
        /// </summary>
        protected void DrawPdfFrame(XGraphics g, XRect box)
        {
            XPen pen = PdfBorder();
            XBrush brush = PdfFill();
            if (pen != null && brush != null)
                g.DrawRectangle(pen, brush, box);
            else if (pen != null)
                g.DrawRectangle(pen, box);
            else if (brush != null)
                g.DrawRectangle(brush, box);
        }

        protected RectangleF GdiBox() => new RectangleF((float)Left, (float)Top, (float)Width, (float)Height);

        protected void DrawGdiFrame(Graphics g)
        {
            if (FillColor != NoColor)
                using (var brush = new SolidBrush(Color.FromArgb(FillColor)))
                    g.FillRectangle(brush, GdiBox());
            if (BorderColor != NoColor && BorderThickness > 0)
                using (var pen = new Pen(Color.FromArgb(BorderColor), (float)BorderThickness))
                    g.DrawRectangle(pen, (float)Left, (float)Top, (float)Width, (float)Height);
        }

        /// <summary>
        /// A WPF grid holding the item's content in its box, at drawAt on the page.
        /// </summary>
        protected System.Windows.Controls.Grid WpfFrame(PointF drawAt, System.Windows.UIElement content)
        {
            var grid = new System.Windows.Controls.Grid
            {
                Width = Width,
                Height = Height,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Margin = new System.Windows.Thickness(drawAt.X + Left, drawAt.Y + Top, 0, 0)
            };
            System.Windows.Controls.Panel.SetZIndex(grid, ZOrder);
            var border = new System.Windows.Controls.Border
            {
                Background = FillColor == NoColor ? null : new System.Windows.Media.SolidColorBrush(WpfColor(FillColor)),
                BorderBrush = BorderColor == NoColor ? null : new System.Windows.Media.SolidColorBrush(WpfColor(BorderColor)),
                BorderThickness = new System.Windows.Thickness(BorderColor == NoColor ? 0 : BorderThickness),
                Child = content
            };
            grid.Children.Add(border);
            return grid;
        }

        protected static System.Windows.Media.Color WpfColor(int argb)
        {
            Color c = Color.FromArgb(argb);
            return System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        public abstract void Draw(Graphics g);
        public abstract void DrawPDF(XGraphics g, PointF DrawAt);
        public abstract System.Windows.Controls.Grid Draw(PointF DrawAt);
        public System.Windows.Controls.Grid ToControl() => Draw(new PointF(0, 0));
    }
}
