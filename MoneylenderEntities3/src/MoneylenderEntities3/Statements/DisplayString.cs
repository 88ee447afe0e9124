using System;
using System.Globalization;

namespace MoneylenderEntities3.Statements
{
    /// <summary>
    /// The text a tag value prints as when its tag has no format string.
    /// </summary>
    public static class DisplayString
    {
        /// <summary>
        /// Null prints as nothing; a date prints as a short date, and DateTime.MinValue and
        /// MaxValue, which stand for "no date", print as nothing; other values print as their
        /// own text in the current culture.
        /// </summary>
        public static string MakeDisplayString(this object value)
        {
            if (value == null)
                return "";
            if (value is DateTime date)
                return date == DateTime.MinValue || date == DateTime.MaxValue ? "" : date.ToString("d", CultureInfo.CurrentCulture);
            if (value is IFormattable formattable)
                return formattable.ToString(null, CultureInfo.CurrentCulture);
            return value.ToString();
        }
    }
}
