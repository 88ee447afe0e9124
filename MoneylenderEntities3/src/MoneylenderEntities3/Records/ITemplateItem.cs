/*
 * Defines a positioned, styled element of a printable template, linked to its template by ID and
 * placed on a numbered page with a z-order. It can render onto a System.Drawing Graphics, onto a
 * PdfSharp XGraphics at a point, or as a WPF Grid.
 */
using System;
using System.Drawing;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace MoneylenderEntities3.Records
{
    public interface ITemplateItem
    {
        Guid TemplateID { get; set; }
        Double Left { get; set; }
        Double Top { get; set; }
        Double Width { get; set; }
        Double Height { get; set; }
        Int32 BorderColor { get; set; }
        Int32 FillColor { get; set; }
        Double BorderThickness { get; set; }
        Int32 ZOrder { get; set; }
        int PageNumber { get; set; }

        void Draw(Graphics g);
        void DrawPDF(PdfSharp.Drawing.XGraphics g, PointF DrawAt);
        Grid Draw(PointF DrawAt);
        Grid ToControl();
    }
}
