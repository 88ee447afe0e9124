using System;
using System.Drawing;
using MineDex;
using PdfSharp.Drawing;

namespace MoneylenderEntities3.Records
{
    /// <summary>
    /// A rectangle, rounded rectangle, oval or line on a template. A line runs from the box's
    /// top left to its bottom right corner in the border colour.
    /// </summary>
    public class TemplateShape : TemplateItem
    {
        public const short RecordVersion = 1;

        /// <summary>
        /// The no-colour value under the name the shape editor uses.
        /// </summary>
        public const int PQWBLWJFLZRNXBSBXGKL = NoColor;

        [Field(FieldTypes.Key)]
        public Guid TemplateShapeID { get; set; }

        [Field(FieldTypes.Byte)]
        public TemplateShapeTypes ShapeType { get; set; }

        /// <summary>
        /// Corner radius of a rounded rectangle: a tenth of its shorter side.
        /// </summary>
        private double CornerRadius => Math.Min(Width, Height) / 10;

        public override void DrawPDF(XGraphics g, PointF DrawAt)
        {
            XRect box = PdfBox(DrawAt);
            XPen pen = PdfBorder();
            XBrush brush = PdfFill();
            switch (ShapeType)
            {
                case TemplateShapeTypes.Line:
                    if (pen != null)
                        g.DrawLine(pen, box.TopLeft, box.BottomRight);
                    return;
                case TemplateShapeTypes.Oval:
                    if (pen != null && brush != null) g.DrawEllipse(pen, brush, box);
                    else if (pen != null) g.DrawEllipse(pen, box);
                    else if (brush != null) g.DrawEllipse(brush, box);
                    return;
                case TemplateShapeTypes.RoundedRectangle:
                    var corner = new XSize(2 * CornerRadius * PointsPerUnit, 2 * CornerRadius * PointsPerUnit);
                    if (pen != null && brush != null) g.DrawRoundedRectangle(pen, brush, box, corner);
                    else if (pen != null) g.DrawRoundedRectangle(pen, box, corner);
                    else if (brush != null) g.DrawRoundedRectangle(brush, box, corner);
                    return;
                default:
                    DrawPdfFrame(g, box);
                    return;
            }
        }

        public override void Draw(Graphics g)
        {
            Pen pen = BorderColor == NoColor || BorderThickness <= 0 ? null : new Pen(Color.FromArgb(BorderColor), (float)BorderThickness);
            Brush brush = FillColor == NoColor ? null : new SolidBrush(Color.FromArgb(FillColor));
            RectangleF box = GdiBox();
            switch (ShapeType)
            {
                case TemplateShapeTypes.Line:
                    if (pen != null) g.DrawLine(pen, box.Left, box.Top, box.Right, box.Bottom);
                    break;
                case TemplateShapeTypes.Oval:
                    if (brush != null) g.FillEllipse(brush, box);
                    if (pen != null) g.DrawEllipse(pen, box);
                    break;
                default:
                    DrawGdiFrame(g);
                    break;
            }
            pen?.Dispose();
            brush?.Dispose();
        }

        public override System.Windows.Controls.Grid Draw(PointF DrawAt)
        {
            System.Windows.Shapes.Shape shape;
            switch (ShapeType)
            {
                case TemplateShapeTypes.Line:
                    shape = new System.Windows.Shapes.Line { X1 = 0, Y1 = 0, X2 = Width, Y2 = Height };
                    break;
                case TemplateShapeTypes.Oval:
                    shape = new System.Windows.Shapes.Ellipse();
                    break;
                case TemplateShapeTypes.RoundedRectangle:
                    shape = new System.Windows.Shapes.Rectangle { RadiusX = CornerRadius, RadiusY = CornerRadius };
                    break;
                default:
                    shape = new System.Windows.Shapes.Rectangle();
                    break;
            }
            if (FillColor != NoColor && ShapeType != TemplateShapeTypes.Line)
                shape.Fill = new System.Windows.Media.SolidColorBrush(WpfColor(FillColor));
            if (BorderColor != NoColor)
            {
                shape.Stroke = new System.Windows.Media.SolidColorBrush(WpfColor(BorderColor));
                shape.StrokeThickness = BorderThickness;
            }
            var grid = new System.Windows.Controls.Grid
            {
                Width = Width,
                Height = Height,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Margin = new System.Windows.Thickness(DrawAt.X + Left, DrawAt.Y + Top, 0, 0)
            };
            System.Windows.Controls.Panel.SetZIndex(grid, ZOrder);
            grid.Children.Add(shape);
            return grid;
        }
    }
}
