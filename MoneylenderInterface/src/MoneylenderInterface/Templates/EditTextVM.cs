/*
 * Lets a TemplateText block's position, size and border thickness be edited in inches or
 * millimetres, while the text record stores them in pixels at 96 per inch. Each getter converts
 * through ToDisplayUnits and gives 0 if Text is null. Each setter converts through
 * FromDisplayUnits and assigns the result to the text record. IsMetric decides whether the
 * displayed unit is millimetres or inches.
 */
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Templates
{
	public class EditTextVM
	{
        bool m_IsMetric;
        public bool IsMetric
        {
            get { return m_IsMetric; }
            set { m_IsMetric = value; }
        }
        
        TemplateText m_Text;
        public TemplateText Text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }

        public double Left
        {
            get
            {
                if (Text != null)
                    return ToDisplayUnits(Text.Left);
                return 0;
            }
            // Assumes Text is set; the value entered is turned back into pixels before storing.
            set
            {
                Text.Left = FromDisplayUnits(value);
            }
        }
        public double Top
        {
            get
            {
                if (Text != null)
                    return ToDisplayUnits(Text.Top);
                return 0;
            }
            set
            {
                Text.Top = FromDisplayUnits(value);
            }
        }
        public double Width
        {
            get
            {
                if (Text != null)
                    return ToDisplayUnits(Text.Width);
                return 0;
            }
            set
            {
                Text.Width = FromDisplayUnits(value);
            }
        }
        public double Height
        {
            get
            {
                if (Text != null)
                    return ToDisplayUnits(Text.Height);
                return 0;
            }
            set
            {
                Text.Height = FromDisplayUnits(value);
            }
        }
        public double BorderThickness
        {
            get
            {
                if (Text != null)
                    return ToDisplayUnits(Text.BorderThickness);
                return 0;
            }
            set
            {
                Text.BorderThickness = FromDisplayUnits(value);
            }
        }

        /// <summary>
        /// E.g. 288 pixels shows as 3 inches when IsMetric is false, or 76.2 mm when it is true.
        /// </summary>
        double ToDisplayUnits(double pixels)
        {
            if (IsMetric)
                return pixels * 25.4 / 96.0;
            return pixels / 96.0;
        }
        /// <summary>
        /// Multiplies by 96, after dividing by 25.4 when metric; e.g. 76.2 mm gives 288 pixels.
        /// </summary>
        double FromDisplayUnits(double units)
        {
            if (IsMetric)
                return units / 25.4 * 96.0;
            return units * 96.0;
        }
	}
}
