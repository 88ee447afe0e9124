/*
 * Lets a TemplateShape's left, top, width, height and border thickness be edited in inches or
 * millimetres, while the shape keeps them in pixels at 96 per inch. Getters convert the stored
 * pixels through ToDisplayUnits and give 0 while Shape is null. Setters convert the entered value
 * back through FromDisplayUnits and assign it directly to the shape. IsMetric selects the unit for
 * every conversion in both directions.
 */
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Templates
{
	public class EditShapeVM
	{
        bool m_IsMetric;
        public bool IsMetric
        {
            get { return m_IsMetric; }
            set { m_IsMetric = value; }
        }

        TemplateShape m_Shape;
        public TemplateShape Shape
        {
            get { return m_Shape; }
            set { m_Shape = value; }
        }
        public double Left
        {
            get
            {
                if (Shape != null)
                    return ToDisplayUnits(Shape.Left);
                return 0;
            }
            // No null check here, unlike the getter, so Shape has to be assigned before a value is
            // written.
            set
            {
                Shape.Left = FromDisplayUnits(value);
            }
        }
        public double Top
        {
            get
            {
                if (Shape != null)
                    return ToDisplayUnits(Shape.Top);
                return 0;
            }
            set
            {
                Shape.Top = FromDisplayUnits(value);
            }
        }
        public double Width
        {
            get
            {
                if (Shape != null)
                    return ToDisplayUnits(Shape.Width);
                return 0;
            }
            set
            {
                Shape.Width = FromDisplayUnits(value);
            }
        }
        public double Height
        {
            get
            {
                if (Shape != null)
                    return ToDisplayUnits(Shape.Height);
                return 0;
            }
            set
            {
                Shape.Height = FromDisplayUnits(value);
            }
        }
        public double BorderThickness
        {
            get
            {
                if (Shape != null)
                    return ToDisplayUnits(Shape.BorderThickness);
                return 0;
            }
            set
            {
                Shape.BorderThickness = FromDisplayUnits(value);
            }
        }

        /// <summary>
        /// Pixels divided by 96 gives inches, and multiplying by 25.4 gives millimetres; e.g. 48
        /// pixels is 0.5 inch or 12.7 mm.
        /// </summary>
        double ToDisplayUnits(double pixels)
        {
            if (IsMetric)
                return pixels * 25.4 / 96.0;
            return pixels / 96.0;
        }
        /// <summary>
        /// Inverse of ToDisplayUnits; e.g. 0.5 inch becomes 48 pixels and 12.7 mm becomes 48
        /// pixels.
        /// </summary>
        double FromDisplayUnits(double units)
        {
            if (IsMetric)
                return units / 25.4 * 96.0;
            return units * 96.0;
        }
    }
}
