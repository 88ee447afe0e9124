/*
 * Defines a printable template record and four kinds of elements placed on it: an image, long
 * text, a shape and a text box. Each element constructor stamps its object type, and each
 * InitializeFields calls the base list first and then appends its own fields. Each Draw reads
 * stored page coordinates (Left, Top, Width, Height, which these classes read but do not add
 * themselves). It scales them by Zoom as a percentage, shifts them by DocumentOffset, paints onto
 * the shared PageCanvas, and finishes with a selection outline and a corner handle when Selected
 * is set. Templates order themselves by Title, then Description.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;


namespace Moneylender2
{
    public class MLP2Template : MLP2DataObject
    {
        /// <summary>
        /// Unlike the element classes below, this constructor builds its own field list, so a new
        /// template has every field as soon as it is constructed.
        /// </summary>
        public MLP2Template(long Identifier = 0, long Owner = 0)
        {
            this.Owner = Owner;

            ObjectType = MLP2ObjectTypes.Template;

            InitializeFields();
        }
        public override void InitializeFields()
        {
            AddField("Title", MLP2BaseDataTypes.TextDataType, 50);
            AddField("Description", MLP2BaseDataTypes.TextDataType, 467);
            AddField("VerticalSpacing", MLP2BaseDataTypes.DoubleDataType, null);
            AddField("HorizontalSpacing", MLP2BaseDataTypes.DoubleDataType, null);
            AddField("VerticalOffset", MLP2BaseDataTypes.DoubleDataType, null);
            AddField("HorizontalOffset", MLP2BaseDataTypes.DoubleDataType, null);
            AddField("VoucherType", MLP2BaseDataTypes.ByteType, null);
            AddField("PaperType", MLP2BaseDataTypes.ByteType, null);
            AddField("PageWidth", MLP2BaseDataTypes.LongDataType, null);
            AddField("PageHeight", MLP2BaseDataTypes.LongDataType, null);
        }

        /// <summary>
        /// Sort comparer: Title decides first and Description breaks ties, returning 1, -1 or 0.
        /// The Visual Basic late-bound comparisons are called with text comparison off, so ordering
        /// is binary and case-sensitive. Two templates with equal titles, "A" and "B" as
        /// descriptions, give -1 for the "A" one.
        /// </summary>
        internal override int CompareWith(object O2)
        {
            MLP2DataObject Other = (MLP2DataObject)O2;

            if (Operators.ConditionalCompareObjectGreater(this["Title"], Other["Title"], false))
                return 1;
            if (Operators.ConditionalCompareObjectLess(this["Title"], Other["Title"], false))
                return -1;
            if (Operators.ConditionalCompareObjectGreater(this["Description"], Other["Description"], false))
                return 1;
            if (Operators.ConditionalCompareObjectLess(this["Description"], Other["Description"], false))
                return -1;
            else
                return 0;
        }
    }

    public class MLP2TemplateImage : MLP2TemplateField
    {
        public MLP2TemplateImage(long Identifier = 0)
        {
            ObjectType = MLP2ObjectTypes.TemplateImage;
        }

        /// <summary>
        /// The stored picture is stretched to the element's scaled box. ActualWidth and
        /// ActualHeight are not consulted. At Zoom 150 with Left 100 the image starts at 150 plus
        /// DocumentOffset.X.
        /// </summary>
        public override void Draw()
        {
            MLP2ImageObject Pic;
            // Casts the field's raw value straight to an image object, so the field must hold one.
            Pic = (MLP2ImageObject)GetField("Image").RawValue;
            PageCanvas.DrawImage(Pic.Picture, (float)(Conversions.ToDouble(this["Left"]) * Zoom / 100) + DocumentOffset.X, (float)(Conversions.ToDouble(this["Top"]) * Zoom / 100) + DocumentOffset.Y, (float)(Conversions.ToDouble(this["Width"]) * Zoom / 100), (float)(Conversions.ToDouble(this["Height"]) * Zoom / 100));
            if (Selected)
            {
                float x1, y1, w, h;

                // Recomputes the same screen box used for DrawImage, so the selection marks line
                // up with the picture.
                x1 = (float)(Conversions.ToDouble(this["Left"]) * Zoom / 100) + DocumentOffset.X;
                y1 = (float)(Conversions.ToDouble(this["Top"]) * Zoom / 100) + DocumentOffset.Y;
                w = (float)(Conversions.ToDouble(this["Width"]) * Zoom / 100);
                h = (float)(Conversions.ToDouble(this["Height"]) * Zoom / 100);

                Pen Pen1 = new Pen(Color.Green, 3);
                Pen1.DashPattern = new float[] {2,2};

                // Dashed green frame one pixel outside the box on every side, hence the -1 and +2.
                PageCanvas.DrawRectangle(Pen1, x1 - 1, y1 - 1, w + 2, h + 2);

                // Places an 8 by 8 handle in the bottom-right corner. With W = 20, x1 moves by 12
                // and w becomes 8. With W = 5, x1 + W - 8 falls left of x1, so Max keeps x1 and
                // Min leaves w at 5, keeping the handle inside the element.
                x1 = Math.Max(x1 + w - 8, x1);
                y1 = Math.Max(y1 + h - 8, y1);
                w = Math.Min(8, w);
                h = Math.Min(8, h);

                PageCanvas.FillRectangle(Brushes.LightGray, x1, y1, w, h);
                PageCanvas.DrawRectangle(Pens.Black, x1, y1, w, h);
            }
        }

        public override void InitializeFields()
        {
            base.InitializeFields();

            // Added after the base fields, so the image-specific entries come last in the field
            // list.
            AddField("Image", MLP2BaseDataTypes.ImageType, new Size(400, 400));
            AddField("ActualWidth", MLP2BaseDataTypes.IntegerDataType, null);
            AddField("ActualHeight", MLP2BaseDataTypes.IntegerDataType, null);
        }
    }

    public class MLP2TemplateLongText : MLP2TemplateField
    {
        public MLP2TemplateLongText(long Identifier = 0)
        {
            ObjectType = MLP2ObjectTypes.TemplateLongText;
        }

        /// <summary>
        /// Draws in layers: optional background fill, optional border, then wrapped text inside the
        /// box, then the selection marks on top. Background and border colours come from separate
        /// byte channels with full alpha, while the text uses the inherited Color.
        /// </summary>
        public override void Draw()
        {
            float X1, Y1, W, H;

            X1 = (float)(Conversions.ToDouble(this["Left"]) * Zoom / 100 + DocumentOffset.X);
            Y1 = (float)(Conversions.ToDouble(this["Top"]) * Zoom / 100 + DocumentOffset.Y);
            W = (float)(Conversions.ToDouble(this["Width"]) * Zoom / 100);
            H = (float)(Conversions.ToDouble(this["Height"]) * Zoom / 100);
            Brush BR;
            FontStyle FS;
            Font F;
            String St;
            StringFormat SF;

            BR = new SolidBrush(Color);
            FS = FontStyle.Regular;
            // Bold replaces Regular, and Italic is OR-ed in afterwards, so both flags together
            // yield Bold | Italic.
            if (Conversions.ToBoolean(this["Bold"]))
                FS = FontStyle.Bold;
            if (Conversions.ToBoolean(this["Italic"]))
                FS = FS | FontStyle.Italic;
            if (Conversions.ToBoolean(this["DrawBackground"]))
            {
                SolidBrush Brush1 = new SolidBrush(Color.FromArgb(255, Conversions.ToInteger(this["BackgroundColorR"]), Conversions.ToInteger(this["BackgroundColorG"]), Conversions.ToInteger(this["BackgroundColorB"])));
                PageCanvas.FillRectangle(Brush1, X1, Y1, W, H);
            }
            if (Conversions.ToBoolean(this["DrawBorder"]))
            {
                // Border width follows zoom, so Zoom 200 gives a pen of width 2.
                Pen Pen1 = new Pen(Color.FromArgb(255, Conversions.ToInteger(this["BorderColorR"]), Conversions.ToInteger(this["BorderColorG"]), Conversions.ToInteger(this["BorderColorB"])), (float)(1 * Zoom / 100d));
                PageCanvas.DrawRectangle(Pen1, X1, Y1, W, H);
            }
            St = Conversions.ToString(this["Text"]);
            // Font size scales with zoom as well as position. A FontSize of 10 at Zoom 150 is
            // drawn at 15 points, so text keeps its size relative to the box.
            F = new Font(Conversions.ToString(this["FontFamily"]), (float)(Conversions.ToDouble(this["FontSize"]) * Zoom / 100), FS, GraphicsUnit.Point);
            SF = new StringFormat();
            // The integer is cast straight to StringAlignment, where 0, 1 and 2 mean Near, Center
            // and Far, controlling horizontal placement within the rectangle.
            SF.Alignment = (StringAlignment)Conversions.ToInteger(this["TextAlign"]);
            // Passing a RectangleF makes GDI+ wrap the text to W and clip it to the box.
            PageCanvas.DrawString(St, F, BR, new RectangleF(X1, Y1, W, H), SF);
            if (Selected)
            {
                Pen Pen1 = new Pen(Color.Green, 3);
                Pen1.DashPattern = new float[] { 2,2};

                PageCanvas.DrawRectangle(Pen1, X1 - 1, Y1 - 1, W + 2, H + 2);

                // Same corner-handle rule as the image element: 8 by 8, shrinking to the element
                // when it is smaller.
                X1 = Math.Max(X1 + W - 8, X1);
                Y1 = Math.Max(Y1 + H - 8, Y1);
                W = Math.Min(8, W);
                H = Math.Min(8, H);

                PageCanvas.FillRectangle(Brushes.LightGray, X1, Y1, W, H);
                PageCanvas.DrawRectangle(Pens.Black, X1, Y1, W, H);
            }
        }
        public override void InitializeFields()
        {
            // Same field set as the text box except that Text allows 10000 instead of 250.
            base.InitializeFields();

            AddField("TextAlign", MLP2BaseDataTypes.IntegerDataType, null);
            AddField("FontFamily", MLP2BaseDataTypes.TextDataType, 50);
            AddField("FontSize", MLP2BaseDataTypes.DoubleDataType, null);
            AddField("Bold", MLP2BaseDataTypes.BooleanType, null);
            AddField("Italic", MLP2BaseDataTypes.BooleanType, null);
            AddField("Text", MLP2BaseDataTypes.TextDataType, 10000);
            AddField("BorderColorR", MLP2BaseDataTypes.ByteType, null);
            AddField("BorderColorG", MLP2BaseDataTypes.ByteType, null);
            AddField("BorderColorB", MLP2BaseDataTypes.ByteType, null);
            AddField("DrawBorder", MLP2BaseDataTypes.BooleanType, null);
            AddField("BackgroundColorR", MLP2BaseDataTypes.ByteType, null);
            AddField("BackgroundColorG", MLP2BaseDataTypes.ByteType, null);
            AddField("BackgroundColorB", MLP2BaseDataTypes.ByteType, null);
            AddField("DrawBackground", MLP2BaseDataTypes.BooleanType, null);

            // Defaults are assigned only after AddField has created FontSize and FontFamily.
            // Moving these lines above the AddField calls would target fields that do not exist
            // yet.
            this["FontSize"] = 10;
            this["FontFamily"] = "Verdana";
        }
    }

    public class MLP2TemplateShape : MLP2TemplateField
    {
        public MLP2TemplateShape(long Identifier = 0)
        {
            ObjectType = MLP2ObjectTypes.TemplateShape;
        }

        /// <summary>
        /// Picks the drawing routine from the stored ShapeType byte. A value matching no case draws
        /// nothing, but the selection marks still appear. Pen width is Thickness scaled by zoom,
        /// and the Solid flag chooses a fill over an outline for the closed shapes.
        /// </summary>
        public override void Draw()
        {
            float Pw = (float)(Conversions.ToDouble(this["Thickness"]) * Zoom / 100);
            float X1 = (float)(Conversions.ToDouble(this["Left"]) * Zoom / 100 + DocumentOffset.X);
            float Y1 = (float)(Conversions.ToDouble(this["Top"]) * Zoom / 100 + DocumentOffset.Y);
            float W = (float)(Conversions.ToDouble(this["Width"]) * Zoom / 100);
            float H = (float)(Conversions.ToDouble(this["Height"]) * Zoom / 100);
            Pen Pen1 = new Pen(Color, Pw);
            Brush Brush1 = new SolidBrush(Color);

            switch ((TemplateShapeType)Conversions.ToByte(this["ShapeType"]))
            {
                case TemplateShapeType.Oval:
                    {
                        if (Conversions.ToBoolean(this["Solid"]))
                            PageCanvas.FillEllipse(Brush1, X1, Y1, W, H);
                        else
                            PageCanvas.DrawEllipse(Pen1, X1, Y1, W, H);
                        break;
                    }
                case TemplateShapeType.Rectangle:
                    {
                        if (Conversions.ToBoolean(this["Solid"]))
                            PageCanvas.FillRectangle(Brush1, X1, Y1, W, H);
                        else
                            PageCanvas.DrawRectangle(Pen1, X1, Y1, W, H);
                        break;
                    }
                case TemplateShapeType.Line:
                    {
                        // A line runs diagonally from the top-left of the box to the opposite
                        // corner, so Width and Height act as the end offsets and Solid is ignored.
                        PageCanvas.DrawLine(Pen1, X1, Y1, X1 + W, Y1 + H);
                        break;
                    }
                case TemplateShapeType.Rounded_Rectangle:
                    // Corner size SS is a tenth of the shorter side. With W = 200 and H = 100, SS
                    // = 10, so each corner is rounded over 10 units, with its middle point pulled
                    // in by SS / 3, about 3.3.
                    if (Conversions.ToBoolean(this["Solid"]))
                    {
                        // Twelve points, three per corner, in clockwise order from the left side
                        // near the top. FillClosedCurve passes a cardinal spline through them, so
                        // the straight sides come from the long gaps between corners.
                        PointF[] PF = new PointF[4 * 3];
                        float SS;

                        SS = Math.Min(W, H) / 10;
                        PF[0] = new PointF(X1, Y1 + SS);
                        PF[1] = new PointF(X1 + SS / 3, Y1 + SS / 3);
                        PF[2] = new PointF(X1 + SS, Y1);
                        PF[3] = new PointF(X1 + W - SS, Y1);
                        PF[4] = new PointF(X1 + W - SS / 3, Y1 + SS / 3);
                        PF[5] = new PointF(X1 + W, Y1 + SS);
                        PF[6] = new PointF(X1 + W, Y1 + H - SS);
                        PF[7] = new PointF(X1 + W - SS / 3, Y1 + H - SS / 3);
                        PF[8] = new PointF(X1 + W - SS, Y1 + H);
                        PF[9] = new PointF(X1 + SS, Y1 + H);
                        PF[10] = new PointF(X1 + SS / 3, Y1 + H - SS / 3);
                        PF[11] = new PointF(X1, Y1 + H - SS);
                        PageCanvas.FillClosedCurve(Brush1, PF);
                    }
                    else
                    {
                        // In the outline case each side is drawn as a straight line shortened by
                        // SS at both ends. Each corner is then drawn as a separate three-point
                        // curve reusing the PF array, which is overwritten before every DrawCurve
                        // call.
                        PointF[] PF = new PointF[3];
                        float SS;

                        SS = Math.Min(W, H) / 10;
                        PageCanvas.DrawLine(Pen1, X1, Y1 + SS, X1, Y1 + H - SS);
                        PageCanvas.DrawLine(Pen1, X1 + W, Y1 + SS, X1 + W, Y1 + H - SS);
                        PageCanvas.DrawLine(Pen1, X1 + SS, Y1, X1 + W - SS, Y1);
                        PageCanvas.DrawLine(Pen1, X1 + SS, Y1 + H, X1 + W - SS, Y1 + H);
                        PF[0] = new PointF(X1, Y1 + SS);
                        PF[1] = new PointF(X1 + SS / 3, Y1 + SS / 3);
                        PF[2] = new PointF(X1 + SS, Y1);
                        PageCanvas.DrawCurve(Pen1, PF);
                        PF[0] = new PointF(X1, Y1 + H - SS);
                        PF[1] = new PointF(X1 + SS / 3, Y1 + H - SS / 3);
                        PF[2] = new PointF(X1 + SS, Y1 + H);
                        PageCanvas.DrawCurve(Pen1, PF);
                        PF[0] = new PointF(X1 + W - SS, Y1);
                        PF[1] = new PointF(X1 + W - SS / 3, Y1 + SS / 3);
                        PF[2] = new PointF(X1 + W, Y1 + SS);
                        PageCanvas.DrawCurve(Pen1, PF);
                        PF[0] = new PointF(X1 + W, Y1 + H - SS);
                        PF[1] = new PointF(X1 + W - SS / 3, Y1 + H - SS / 3);
                        PF[2] = new PointF(X1 + W - SS, Y1 + H);
                        PageCanvas.DrawCurve(Pen1, PF);
                    }
                    break;
            }
            if (Selected)
            {
                Pen Pen2 = new Pen(Color.Green, 3);
                Pen2.DashPattern = new float[] { 2,2};

                // The selection frame and handle use the unscaled pen width, so they look the same
                // at every zoom.
                PageCanvas.DrawRectangle(Pen2, X1 - 1, Y1 - 1, W + 2, H + 2);

                // The handle is 8 by 8 in the bottom-right corner and shrinks to the shape when a
                // side is under 8. For a line this is the end point's corner.
                X1 = Math.Max(X1 + W - 8, X1);
                Y1 = Math.Max(Y1 + H - 8, Y1);
                W = Math.Min(8, W);
                H = Math.Min(8, H);

                PageCanvas.FillRectangle(Brushes.LightGray, X1, Y1, W, H);
                PageCanvas.DrawRectangle(Pens.Black, X1, Y1, W, H);
            }
        }
        public override void InitializeFields()
        {
            base.InitializeFields();

            AddField("ShapeType", MLP2BaseDataTypes.ByteType, null);
            AddField("Thickness", MLP2BaseDataTypes.DoubleDataType, null);
            AddField("Solid", MLP2BaseDataTypes.BooleanType, null);
        }
    }

    public class MLP2TemplateTextBox : MLP2TemplateField
    {
        public MLP2TemplateTextBox(long Identifier = 0)
        {
            ObjectType = MLP2ObjectTypes.TemplateTextBox;
        }

        /// <summary>
        /// Same layering as the long-text element: background, border, wrapped text, then
        /// selection. It differs only in the shorter Text field.
        /// </summary>
        public override void Draw()
        {
            float X1, Y1, W, H;

            X1 = (float)(Conversions.ToDouble(this["Left"]) * Zoom / 100 + DocumentOffset.X);
            Y1 = (float)(Conversions.ToDouble(this["Top"]) * Zoom / 100 + DocumentOffset.Y);
            W = (float)(Conversions.ToDouble(this["Width"]) * Zoom / 100);
            H = (float)(Conversions.ToDouble(this["Height"]) * Zoom / 100);
            Brush BR;
            FontStyle FS;
            Font F;
            String St;
            StringFormat SF;

            BR = new SolidBrush(Color);
            FS = FontStyle.Regular;
            if (Conversions.ToBoolean(this["Bold"]))
                FS = FontStyle.Bold;
            if (Conversions.ToBoolean(this["Italic"]))
                FS = FS | FontStyle.Italic;
            if (Conversions.ToBoolean(this["DrawBackground"]))
            {
                SolidBrush Brush1 = new SolidBrush(Color.FromArgb(255, Conversions.ToInteger(this["BackgroundColorR"]), Conversions.ToInteger(this["BackgroundColorG"]), Conversions.ToInteger(this["BackgroundColorB"])));
                PageCanvas.FillRectangle(Brush1, X1, Y1, W, H);
            }
            if (Conversions.ToBoolean(this["DrawBorder"]))
            {
                // One unit of border width per 100 percent of zoom.
                Pen Pen1 = new Pen(Color.FromArgb(255, Conversions.ToInteger(this["BorderColorR"]), Conversions.ToInteger(this["BorderColorG"]), Conversions.ToInteger(this["BorderColorB"])), (float)(1 * Zoom / 100d));
                PageCanvas.DrawRectangle(Pen1, X1, Y1, W, H);
            }
            St = Conversions.ToString(this["Text"]);
            F = new Font(Conversions.ToString(this["FontFamily"]), (float)(Conversions.ToDouble(this["FontSize"]) * Zoom / 100), FS, GraphicsUnit.Point);
            SF = new StringFormat();
            SF.Alignment = (StringAlignment)Conversions.ToInteger(this["TextAlign"]);
            PageCanvas.DrawString(St, F, BR, new RectangleF(X1, Y1, W, H), SF);
            if (Selected)
            {
                Pen Pen1 = new Pen(Color.Green, 3);
                Pen1.DashPattern = new float[] { 2, 2 };

                PageCanvas.DrawRectangle(Pen1, X1 - 1, Y1 - 1, W + 2, H + 2);

                X1 = Math.Max(X1 + W - 8, X1);
                Y1 = Math.Max(Y1 + H - 8, Y1);
                W = Math.Min(8, W);
                H = Math.Min(8, H);

                PageCanvas.FillRectangle(Brushes.LightGray, X1, Y1, W, H);
                PageCanvas.DrawRectangle(Pens.Black, X1, Y1, W, H);
            }
        }
        public override void InitializeFields()
        {
            base.InitializeFields();

            AddField("TextAlign", MLP2BaseDataTypes.IntegerDataType, null);
            AddField("FontFamily", MLP2BaseDataTypes.TextDataType, 50);
            AddField("FontSize", MLP2BaseDataTypes.DoubleDataType, null);
            AddField("Bold", MLP2BaseDataTypes.BooleanType, null);
            AddField("Italic", MLP2BaseDataTypes.BooleanType, null);
            // This is the only field definition that differs from the long-text element, which
            // allows 10000.
            AddField("Text", MLP2BaseDataTypes.TextDataType, 250);
            AddField("BorderColorR", MLP2BaseDataTypes.ByteType, null);
            AddField("BorderColorG", MLP2BaseDataTypes.ByteType, null);
            AddField("BorderColorB", MLP2BaseDataTypes.ByteType, null);
            AddField("DrawBorder", MLP2BaseDataTypes.BooleanType, null);
            AddField("BackgroundColorR", MLP2BaseDataTypes.ByteType, null);
            AddField("BackgroundColorG", MLP2BaseDataTypes.ByteType, null);
            AddField("BackgroundColorB", MLP2BaseDataTypes.ByteType, null);
            AddField("DrawBackground", MLP2BaseDataTypes.BooleanType, null);

            // Defaults can only be set once the fields exist, so they must come after the AddField
            // calls.
            this["FontSize"] = 10;
            this["FontFamily"] = "Verdana";
        }
    }
}
