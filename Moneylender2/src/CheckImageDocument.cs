/*
 * Holds one grayscale image field of 850 by 400, defined after the base document fields, and draws
 * it stretched into a rectangle of that same fixed size at the caller's position.
 */
using System.Drawing;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

using Moneylender2;

public class CheckImageDocument : DocumentObject
{
    public CheckImageDocument()
    {
        StoredObjectType = MLP2ObjectTypes.CheckImage;
        InitializeFields();
    }

    public override void InitializeFields()
    {
        base.InitializeFields();
        DefineField("Document", MLP2BaseDataTypes.GrayscaleImageType, new Size(850, 400));
    }

    public override void Draw(Graphics graphics, float x, float y)
    {
        // The field's raw value must be a GrayscaleImage, or this cast throws.
        GrayscaleImage tmpPicture = (GrayscaleImage)GetField("Document").RawValue;

        graphics.DrawImage(tmpPicture.Picture,
                           new RectangleF(x,
                                          y, 850, 400));
    }

}
