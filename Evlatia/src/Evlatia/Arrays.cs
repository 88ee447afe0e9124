/*
 * Provides binary search over sorted string, long and Guid arrays, conversions between object
 * arrays and numeric arrays, and split and join by delimiter characters. It also holds a small
 * recursive JSON reader and an HTML renderer for what that reader returns. The reader consumes its
 * input through a ref string, so each call leaves the unread text for the caller to continue from.
 * Objects come back as Dictionary<string, object>, arrays as List<object>, and strings and bare
 * tokens as strings; ValueAsHTML tells these apart by trying casts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Evlatia
{
    public static class Arrays
    {

        /// <summary>
        /// lo and hi are exclusive bounds around the candidate range, and haystack must be sorted
        /// by string.CompareTo; e.g. ["a","c","e"] searched for "d": mi=1 gives "c"&lt;"d" so lo=1,
        /// mi=2 gives "e" so hi=2, then lo+1==hi ends the loop and the final check returns -1.
        /// </summary>
        public static int BinarySearch(string[] haystack, string needle)
        {
            if (haystack.Length == 0) return -1;

            var hi = haystack.Length;
            var lo = -1;
            var mi = (hi + lo) / 2;

            while (haystack[mi] != needle)
            {
                if (haystack[mi].CompareTo(needle) < 0) lo = mi;
                else hi = mi;

                // Once no index lies strictly between lo and hi the search is exhausted; mi still
                // holds the last probed index, which the check after the loop tests again.
                if (lo + 1 == hi) break;

                mi = (hi + lo) / 2;
            }

            if (haystack[mi] == needle) return mi;
            else return -1;
        }

        /// <summary>
        /// Same bisection as the string overload, with long indices and numeric comparison.
        /// </summary>
        public static long BinarySearch(long[] haystack, long needle)
        {
            if (haystack.Length == 0) return -1;

            var hi = (long)haystack.Length;
            var lo = -1L;
            var mi = (hi + lo) / 2;

            while (haystack[mi] != needle)
            {
                if (haystack[mi].CompareTo(needle) < 0) lo = mi;
                else hi = mi;

                if (lo + 1 == hi) break;

                mi = (hi + lo) / 2;
            }

            if (haystack[mi] == needle) return mi;
            else return -1;
        }

        /// <summary>
        /// Only the first endOfSentinels entries are searched and must be sorted by Guid.CompareTo;
        /// entries after them are ignored, and a count of zero or less returns -1 at once.
        /// </summary>
        public static long BinarySearch(Guid[] haystack, Guid needle, long endOfSentinels)
        {
            if (haystack.Length == 0 || endOfSentinels <= 0) return -1;

            var hi = endOfSentinels;
            var lo = -1L;
            var mi = (hi + lo) / 2;

            while (!haystack[mi].Equals(needle))
            {
                if (haystack[mi].CompareTo(needle) < 0) lo = mi;
                else hi = mi;

                if (lo + 1 == hi) break;

                mi = (hi + lo) / 2;
            }

            if (haystack[mi].Equals(needle)) return mi;
            else return -1;
        }

        /// <summary>
        /// Each element goes through Convert.ToInt64, so a null element becomes 0 and an element
        /// that cannot be converted throws.
        /// </summary>
        public static long[] ToLongArray(object[] objs)
        {
            var result = new long[objs.Length];
            for (int i = 0; i < objs.Length; i++) result[i] = Convert.ToInt64(objs[i]);
            return result;
        }

        public static int[] ToIntArray(object[] objs)
        {
            var result = new int[objs.Length];
            for (int i = 0; i < objs.Length; i++) result[i] = Convert.ToInt32(objs[i]);
            return result;
        }


        /// <summary>
        /// sep is a set of separator characters, not a substring: ", " splits on either comma or
        /// space, and empty pieces are dropped.
        /// </summary>
        public static string[] Split(string str, string sep)
        {
            return str.Split(sep.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The text starts with sep and gets sep after every item, so [1,2] with "," yields
        /// ",1,2,"; trimming strips any sep characters from both ends, giving "1,2". Null items add
        /// nothing.
        /// </summary>
        public static string Join(object[] objs, string sep, bool trimEnds)
        {
            var result = sep;
            foreach (var obj in objs) result = result + ((obj != null) ? obj.ToString() : null) + sep;
            if (trimEnds) result = result.Trim(sep.ToCharArray());
            return result;
        }

        public static string Join(object[] objs, string sep)
        {
            return Join(objs, sep, false);
        }

        public static object[] ToObjectArray(long[] objs)
        {
            var result = new object[objs.Length];
            for (int i = 0; i < objs.Length; i++) result[i] = objs[i];
            return result;
        }

        public static object[] ToObjectArray(int[] objs)
        {
            var result = new object[objs.Length];
            for (int i = 0; i < objs.Length; i++) result[i] = objs[i];
            return result;
        }

        public static string ToCSVString(long[] arr)
        {
            return ToCSVString(arr, true);
        }

        public static string ToCSVString(long[] arr, bool trimEnds)
        {
            // An empty array yields "-1" rather than an empty string.
            if (arr.Length == 0) return "-1";
            else return Join(ToObjectArray(arr), ",", trimEnds);
        }

        public static Dictionary<string, object> ParseJSNObj(string json)
        {
            return ParseJSNObj(ref json);
        }

        /// <summary>
        /// Returns null if no '{' is found; on return json holds the text after the closing brace.
        /// </summary>
        public static Dictionary<string, object> ParseJSNObj(ref string json)
        {
            var objStart = json.IndexOf("{");
            if (objStart < 0) return null;

            var obj = new Dictionary<string, object>();
            json = json.Substring(objStart + 1).Trim();
            while (json.Length > 0 && json[0] != '}')
            {
                //an object property looks like { "key" : "value" } 
                var valueStart = json.Replace("\\\\", "--").Replace("\\\"", "--").IndexOf("\"", 1);
                // Escaped backslashes and quotes were masked with same-length "--", so the found
                // index is the key's closing quote in the unmasked text too; the key is assumed to
                // start at index 0 with a quote.
                string key = json.Substring(1, valueStart - 1);
                valueStart = json.IndexOf(":", valueStart) + 1;

                json = json.Substring(valueStart).Trim();
                object value = ParseJSONValue(ref json);
                try
                {
                    // Add throws on a duplicate key; parsing then stops and the properties read so
                    // far are returned.
                    obj.Add(ScrubJSONString(key), value);
                }
                catch
                {
                    break;
                }
                // Drops the comma between properties so the loop sees the next key's quote or the
                // closing brace.
                json = json.Trim().TrimStart(',').Trim();
            }
            json = json.Trim().TrimStart('}').Trim();
            return obj;
        }

        public static object ParseJSONValue(ref string json)
        {
            // json must be non-empty and start at the value's first character.
            switch (json[0])
            {
                case '"':
                    var valueStart = json.Replace("\\\\", "--").Replace("\\\"", "--").IndexOf("\"", 1);
                    string value = json.Substring(1, valueStart - 1);

                    json = json.Substring(valueStart + 1).Trim();
                    return ScrubJSONString(value);

                case '[':
                    json = json.Substring(1).Trim();
                    var list = new List<object>();
                    while (json.Length > 0 && json[0] != ']')
                    {
                        list.Add(ParseJSONValue(ref json));
                        json = json.Trim().TrimStart(',').Trim();
                    }
                    json = json.TrimStart(']').Trim();
                    return list;

                case '{':
                    json = json.Trim();
                    return ParseJSNObj(ref json);
                // Bare tokens such as numbers, true or null are returned as trimmed strings, not
                // converted. They end at the nearest comma, bracket or brace; a comma is consumed
                // but a bracket or brace is left for the enclosing call, so "12, 3]" returns "12"
                // and leaves "3]".
                default:
                    int valueEnd;
                    var c1 = json.IndexOfAny(",".ToCharArray());
                    var c2 = json.IndexOfAny("]}".ToCharArray());
                    if (c1 < 0) valueEnd = c2;
                    else if (c2 < 0) valueEnd = c1;
                    else valueEnd = Math.Min(c1, c2);

                    string numValue = json.Substring(0, valueEnd).Trim();
                    json = json.Substring(valueEnd == c1 ? valueEnd + 1 : valueEnd).Trim();
                    return numValue;
            }
        }

        public static string ScrubJSONString(string str)
        {
            str = str.Replace("\\\\", "\0");
            str = str.Replace("\\\"", "\"");
            str = str.Replace("\\/", "/");
            str = str.Replace("\\r", "\r");
            str = str.Replace("\\n", "\n");
            str = str.Replace("\\t", "\t");
            // Escaped backslashes are set aside first and turned back last, so an escaped backslash
            // followed by n is not read as a newline by the earlier replacements.
            str = str.Replace("\0", @"\");

            return str;
        }

        /// <summary>
        /// Keys are HTML-encoded and followed by their rendered values with no separator between
        /// entries; nested objects become further indented divs.
        /// </summary>
        public static string ToLargeHTMLLayout(Dictionary<string, object> dic)
        {
            string val = "<div style=\"padding-left: 20px;\">";
            foreach (var key in dic.Keys)
                val += WebUtility.HtmlEncode(key) + ": " + ValueAsHTML(dic[key]);
            val += "</div>";

            return val;
        }

        /// <summary>
        /// Exceptions from the failed casts select the rendering: a dictionary becomes a nested
        /// layout, a list becomes its rendered items each followed by &lt;br/&gt;, and anything
        /// else becomes its encoded ToString text.
        /// </summary>
        public static string ValueAsHTML(object value)
        {
            try
            {
                return ToLargeHTMLLayout((Dictionary<string, object>)value);
            }
            catch
            {
                try
                {
                    var list = (List<object>)value;
                    var ret = "";
                    foreach (var item in list) ret += ValueAsHTML(item) + "<br/>";
                    return ret;
                }
                catch
                {
                    return WebUtility.HtmlEncode(value.ToString());
                }
            }
        }
    }

}
