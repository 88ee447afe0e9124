/*
 * Document records that subclasses draw themselves and that sort by date and then title, plus
 * PaletteImage, which stores a picture as one byte per pixel, each an index into a 6 by 6 by 6
 * color cube. PaletteImage keeps a stored grid size, whose width is the pixel array's row stride,
 * and a separate display size. ReadFrom and LoadFromBitmap clear the bitmap, and Picture then
 * rebuilds it on demand. Its binary form is four 32-bit sizes followed by width times height pixel
 * bytes.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Moneylender2;

public abstract class DocumentObject : MLP2RecordBase
{
    public abstract void Draw(System.Drawing.Graphics graphics, float x, float y);

    internal override int CompareWith(Object other)
    {
    int Index;
    DocumentObject obj = null;

        // other must be a DocumentObject; any other type throws InvalidCastException here.
        obj = (DocumentObject)other;
        Index = Conversions.ToDate(this["DocumentDate"]).CompareTo(Conversions.ToDate(obj["DocumentDate"]));

        if (Index == 0)
        {
        bool[] CopyBack = new bool[]{true};
        Object[] Args = new Object[] { obj["Title"] };
        
            // Equal dates fall back to a late-bound CompareTo on this Title; if the copy-back flag
            // is still set after the call, Args[0] is written back into the other record's Title.
            var MethodResult = NewLateBinding.LateGet(this["Title"], null, "CompareTo", Args, null, null, CopyBack);

            if (CopyBack[0])
                obj["Title"] = RuntimeHelpers.GetObjectValue(RuntimeHelpers.GetObjectValue(Args[0]));

            Index = Conversions.ToInteger(MethodResult);
        }

        return Index;
    }

    public override void InitializeFields()
    {
        DefineField("LoanID", MLP2BaseDataTypes.LongDataType);
        DefineField("DocumentType", MLP2BaseDataTypes.ByteType);
        DefineField("Title", MLP2BaseDataTypes.TextDataType, 80);
        DefineField("DocumentDate", MLP2BaseDataTypes.DateTimeDataType);
    }
}

public class PaletteImage
{
    /// <summary>
    /// 255 / 5, giving six levels per channel: 0, 51, 102, 153, 204 and 255.
    /// </summary>
    private const double ColorStep = 51d;
    protected Bitmap CachedBitmap;
    protected Size StoredSize;
    protected Size DisplaySize;
    protected byte[] PixelData;

    public PaletteImage(int width, int height)
    {
        CachedBitmap = null;
        StoredSize = new Size(width, height);
        DisplaySize = new Size(width, height);
        PixelData = new byte[0];
    }

    /// <summary>
    /// With skipPixels the array stays zero-filled with one spare byte. Otherwise ReadBytes
    /// replaces it, returning fewer than width times height bytes if the stream ends early. A width
    /// times height that overflows throws.
    /// </summary>
    public void ReadFrom(System.IO.BinaryReader reader, bool skipPixels)
    {
        StoredSize = new Size(reader.ReadInt32(), reader.ReadInt32());
        DisplaySize = new Size(reader.ReadInt32(), reader.ReadInt32());

        checked
        {
            this.PixelData = new byte[this.StoredSize.Width * this.StoredSize.Height + 1];

            if (!skipPixels)
                this.PixelData = reader.ReadBytes(this.StoredSize.Width * this.StoredSize.Height);

            CachedBitmap = null;
        }
    }

    /// <summary>
    /// Always writes exactly width times height pixel bytes, zero-padding or cutting off PixelData,
    /// so the output size equals Length; the skipPixels flag must match the one later given to
    /// ReadFrom.
    /// </summary>
    public void WriteTo(System.IO.BinaryWriter writer, bool skipPixels)
    {
        writer.Write(this.StoredSize.Width);
        writer.Write(this.StoredSize.Height);
        writer.Write(this.DisplaySize.Width);
        writer.Write(this.DisplaySize.Height);

        checked
        {
            if (!skipPixels)
            {
                byte[] dummyPicture = new byte[this.StoredSize.Width * this.StoredSize.Height - 1 + 1];
                Array.Copy(PixelData, dummyPicture, Math.Min(PixelData.Length, dummyPicture.Length));
                writer.Write(dummyPicture);
            }
        }
    }

    public void LoadFromFile(string fileName)
    {
        using (Bitmap source = new Bitmap(fileName))
            LoadFromBitmap(source);
    }

    /// <summary>
    /// Shrinks the source to fit the stored size, keeping its shape, and keeps one palette index
    /// per pixel, row by row at the stored width.
    /// </summary>
    public void LoadFromBitmap(Bitmap source)
    {
        // The scale is capped at 1, so small sources are never enlarged; a 1700 by 600 source
        // going into an 850 by 400 grid gives 0.5 and a display size of 850 by 300.
        double scale = Math.Min(1d, Math.Min((double)StoredSize.Width / source.Width, (double)StoredSize.Height / source.Height));
        DisplaySize = new Size(Math.Max(1, (int)Math.Round(source.Width * scale)), Math.Max(1, (int)Math.Round(source.Height * scale)));
        // A fresh array, so cells outside the display area stay index 0, which is black.
        PixelData = new byte[StoredSize.Width * StoredSize.Height];
        using (Bitmap scaled = new Bitmap(source, DisplaySize))
        {
            for (int y = 0; y < Math.Min(DisplaySize.Height, StoredSize.Height); y++)
                for (int x = 0; x < Math.Min(DisplaySize.Width, StoredSize.Width); x++)
                    PixelData[y * StoredSize.Width + x] = ColorToIndex(scaled.GetPixel(x, y));
        }
        CachedBitmap = null;
    }

    /// <summary>
    /// The stored pixels as a bitmap of the display size; blank where no pixels are held.
    /// </summary>
    public Image Picture
    {
        get
        {
            if (CachedBitmap == null)
            {
                CachedBitmap = new Bitmap(Math.Max(1, DisplaySize.Width), Math.Max(1, DisplaySize.Height));
                for (int y = 0; y < Math.Min(DisplaySize.Height, StoredSize.Height); y++)
                    for (int x = 0; x < Math.Min(DisplaySize.Width, StoredSize.Width); x++)
                        if (y * StoredSize.Width + x < PixelData.Length)
                            CachedBitmap.SetPixel(x, y, IndexToColor(PixelData[y * StoredSize.Width + x]));
            }
            return CachedBitmap;
        }
    }

    public virtual int Length
    {
        get
        {
            checked
            {
                int Returning = 16 + this.StoredSize.Width * this.StoredSize.Height;

                return Returning;
            }
        }
    }

    private Color IndexToColor(byte colorIndex)
    {
        Color Returning = default;
        checked
        {
            // Splits the index as R*36 + G*6 + B: 156 gives R 4, remainder 12, G 2, B 0, so the
            // color is (204, 102, 0). Indexes 216 to 255 clamp each digit at 5.
            byte RNum = (byte)Math.Round(Math.Min(Math.Floor(colorIndex / 36d), 5d));
            colorIndex = (byte)(colorIndex - RNum * 36);
            var GNum = (byte)Math.Round(Math.Min(Math.Floor(colorIndex / 6d), 5d));
            colorIndex = (byte)(colorIndex - GNum * 6);
            var BNum = (byte)Math.Min(colorIndex, (byte)5);

            Returning = Color.FromArgb(255, (int)Math.Round(RNum * ColorStep), (int)Math.Round(GNum * ColorStep), (int)Math.Round(BNum * ColorStep));

            return Returning;
        }

    }

    private byte ColorToIndex(Color color)
    {
        checked
        {
            // Rounds each channel to its nearest level and drops alpha; (200, 100, 0) gives levels
            // 4, 2 and 0, and so index 156.
            var RNum = (byte)Math.Round(color.R / ColorStep);
            byte Returning;
            byte GNum = (byte)Math.Round(color.G / ColorStep);
            byte BNum = (byte)Math.Round(color.B / ColorStep);

            Returning = (byte)(RNum * 36 + GNum * 6 + BNum);

            return Returning;
        }
    }

    protected virtual void InitializeImage()
    {
    }
}
