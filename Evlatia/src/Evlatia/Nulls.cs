using System;

namespace Evlatia
{
    /// <summary>
    /// Helpers that treat a null value as empty.
    /// </summary>
    public static class Nulls
    {
        /// <summary>
        /// The value's text, or "" for null.
        /// </summary>
        public static string Nullify(object value)
        {
            return value == null ? "" : value.ToString();
        }

        /// <summary>
        /// The value's text, or "" for null or DBNull.
        /// </summary>
        public static string ToText(object value)
        {
            return value == null || value is DBNull ? "" : value.ToString();
        }

        /// <summary>
        /// The text read as a decimal (invariant culture), or null for null, empty or unreadable text.
        /// </summary>
        public static decimal? ToNullableDecimal(string value)
        {
            decimal result;
            return decimal.TryParse(value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out result) ? result : (decimal?)null;
        }

        /// <summary>
        /// The value's text, or "" for null (the name the Metro 2 builder calls).
        /// </summary>
        public static string TextOrEmpty(object value)
        {
            return Nullify(value);
        }

        /// <summary>
        /// The value as a whole number (numbers rounded, text of digits read), or 0 for null or
        /// a value that is no number.
        /// </summary>
        public static long ToWholeNumber(object value)
        {
            try
            {
                return Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
