using System;
using System.Drawing;
using System.IO;
using MineDex;
using PdfSharp.Drawing;

namespace MoneylenderEntities3.Records
{
    /// <summary>
    /// A picture on a template, stretched to its box. The picture's bytes are kept as the
    /// record's binary data.
    /// </summary>
    public class TemplateImage : TemplateItem
    {
        public const short RecordVersion = 1;

        [Field(FieldTypes.Key)]
        public Guid TemplateImageID { get; set; }

        /// <summary>
        /// The picture file's bytes (PNG, JPEG, BMP or GIF).
        /// </summary>
        [Field(FieldTypes.Binary, Exclude = true)]
        public byte[] Image { get; set; }

        /// <summary>
        /// Reads the picture from the portfolio's binary data of this record.
        /// </summary>
        public void ReadImageFromFile(IPortfolioAccess portfolio)
        {
            Image = portfolio.readBinary(TemplateImageID, RecordID.TemplateImage, nameof(Image));
        }

        public override void DrawPDF(XGraphics g, PointF DrawAt)
        {
            XRect box = PdfBox(DrawAt);
            if (Image != null && Image.Length > 0)
                using (var picture = XImage.FromStream(new MemoryStream(Image)))
                    g.DrawImage(picture, box);
            XPen pen = PdfBorder();
            if (pen != null)
                g.DrawRectangle(pen, box);
        }

        public override void Draw(Graphics g)
        {
            if (Image != null && Image.Length > 0)
                using (var picture = System.Drawing.Image.FromStream(new MemoryStream(Image)))
                    g.DrawImage(picture, GdiBox());
            if (BorderColor != NoColor && BorderThickness > 0)
                using (var pen = new Pen(Color.FromArgb(BorderColor), (float)BorderThickness))
                    g.DrawRectangle(pen, (float)Left, (float)Top, (float)Width, (float)Height);
        }

        public override System.Windows.Controls.Grid Draw(PointF DrawAt)
        {
            var picture = new System.Windows.Controls.Image { Stretch = System.Windows.Media.Stretch.Fill };
            if (Image != null && Image.Length > 0)
            {
                var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmap.StreamSource = new MemoryStream(Image);
                bitmap.EndInit();
                bitmap.Freeze();
                picture.Source = bitmap;
            }
            return WpfFrame(DrawAt, picture);
        }
    }
}
