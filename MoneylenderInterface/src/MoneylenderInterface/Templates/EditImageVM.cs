/*
 * Lets a TemplateImage's position, size and border thickness be edited in inches or millimetres,
 * while the image itself keeps them in pixels at 96 per inch. Each getter reads the image value
 * through ToDisplayUnits and gives 0 when no image is set. Each setter converts back through
 * FromDisplayUnits and writes straight onto the image. IsMetric chooses the unit for every
 * conversion in both directions, so it should be set before values are shown or entered.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Templates
{
    public class EditImageVM
    {
        bool m_IsMetric;
        public bool IsMetric
        {
            get { return m_IsMetric; }
            set { m_IsMetric = value; }
        }

        TemplateImage m_Image;
        public TemplateImage Image
        {
            get { return m_Image; }
            set { m_Image = value; }
        }
        public double Left 
        { 
            get
            {
                if (Image != null)
                    return ToDisplayUnits(Image.Left);
                return 0;
            }
            // Writes through to Image without a null check, so Image must be set before any setter
            // is used.
            set 
            { 
                Image.Left = FromDisplayUnits(value); 
            }
        }
        public double Top
        {
            get
            {
                if (Image != null)
                    return ToDisplayUnits(Image.Top);
                return 0;
            }
            set
            { 
                Image.Top = FromDisplayUnits(value); 
            }
        }
        public double Width
        {
            get
            {
                if (Image != null)
                    return ToDisplayUnits(Image.Width);
                return 0;
            }
            set
            { 
                Image.Width = FromDisplayUnits(value); 
            }
        }
        public double Height
        {
            get
            {
                if (Image != null)
                    return ToDisplayUnits(Image.Height);
                return 0;
            }
            set
            { 
                Image.Height = FromDisplayUnits(value); 
            }
        }
        public double BorderThickness
        {
            get
            {
                if (Image != null)
                    return ToDisplayUnits(Image.BorderThickness);
                return 0;
            }
            set
            { 
                Image.BorderThickness = FromDisplayUnits(value); 
            }
        }

        /// <summary>
        /// Converts pixels to millimetres when metric, otherwise to inches; e.g. 192 pixels gives 2
        /// inches, or 2 × 25.4 = 50.8 mm.
        /// </summary>
        double ToDisplayUnits(double pixels)
        {
            if (IsMetric)
                return pixels * 25.4 / 96.0;
            return pixels / 96.0;
        }
        /// <summary>
        /// Reverses ToDisplayUnits, so a value read and written back is unchanged apart from
        /// rounding; e.g. 2 inches gives 192 pixels and 25.4 mm gives 96 pixels.
        /// </summary>
        double FromDisplayUnits(double units)
        {
            if (IsMetric)
                return units / 25.4 * 96.0;
            return units * 96.0;
        }
    }
}
