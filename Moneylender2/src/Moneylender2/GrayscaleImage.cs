using System;
using System.Drawing;

namespace Moneylender2
{
    /// <summary>
    /// Greyscale image field (check images): a palette image that keeps only the grey level of
    /// each pixel.
    /// </summary>
    public class GrayscaleImage : PaletteImage
    {
        public GrayscaleImage(int width, int height) : base(width, height)
        {
        }

        public void LoadAsGrayscale(Bitmap source)
        {
            using (Bitmap grey = new Bitmap(source.Width, source.Height))
            {
                for (int y = 0; y < source.Height; y++)
                    for (int x = 0; x < source.Width; x++)
                    {
                        Color c = source.GetPixel(x, y);
                        int level = (int)Math.Round(c.R * 0.299 + c.G * 0.587 + c.B * 0.114);
                        grey.SetPixel(x, y, Color.FromArgb(level, level, level));
                    }
                LoadFromBitmap(grey);
            }
        }
    }
}
