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
    }
}
