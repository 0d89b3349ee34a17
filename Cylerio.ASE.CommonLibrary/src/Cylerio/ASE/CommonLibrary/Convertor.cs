/*
 * Static helpers that turn loosely typed values, such as database fields where DBNull marks a
 * missing value, into ints, doubles, bools and lists, and turn doubles back into text without
 * exponent notation. The nullable getters treat null and DBNull alike as no value. The double path
 * normalises thousands and decimal separators before parsing with the invariant culture. The
 * private IsNullOrWhiteSpace backs the string checks, and the public ToFloatingPointString unwraps
 * the nullable before handing off to the private overload.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Cylerio.ASE.CommonLibrary
{
    public class Convertor
    {
        /// <summary>
        /// Null input gives an empty list rather than null. Each element must be a boxed int, since
        /// Cast&lt;int&gt; unboxes; a boxed long, a string or a null element throws
        /// InvalidCastException when AddRange enumerates it.
        /// </summary>
        public static List<int> CastObjectArrayToIntList(IEnumerable<object> objects)
        {
            var result = new List<int>();

            if (objects != null)
            {
                result.AddRange(objects.Cast<int>());
            }

            return result;
        }

        public static int? GetNullableInteger(object param)
        {
            int? nullableParam = null;

            // Only null and DBNull count as missing. Anything else is unboxed, so it must be a
            // boxed int; a boxed long or decimal throws InvalidCastException.
            if (param != null && !(param is DBNull))
            {
                // Convert whatever is the parameter to a pure integer.
                nullableParam = (int)param;
            }

            return nullableParam;
        }

        public static double? GetNullableDouble(object param)
        {
            double? nullableParam = null;

            // An empty or whitespace-only string also yields null. Text that still does not parse
            // after normalising makes double.Parse throw FormatException.
            if (param != null && !(param is DBNull))
            {
                // Convert whatever is the parameter to a pure double.
                var d = param.ToString();

                // Convert the double string to the right format.
                if (!IsNullOrWhiteSpace(d))
                {
                    // Only the space character is removed, so grouped digits like "1 234,5" work.
                    // This must happen before the separator counts below.
                    d = d.Replace(" ", string.Empty);

                    // format with 1.000.000,01 or 1,000,000.01
                    var commaCount = d.Count(c => c.Equals(','));

                    // Several dots, or exactly one comma, mean dots group digits and are dropped.
                    // Trace "1.000.000,01": the two dots are removed, giving "1000000,01", then
                    // the single comma becomes a dot, giving 1000000.01.
                    if (d.Count(c => c.Equals('.')) > 1 || commaCount == 1)
                    {
                        d = d.Replace(".", string.Empty);
                    }

                    // Several commas mean commas group digits: "1,000,000.01" keeps its one dot,
                    // loses its commas and parses as 1000000.01. A lone comma is taken as the
                    // decimal mark, so "2,5" becomes "2.5".
                    if (commaCount > 1)
                    {
                        d = d.Replace(",", string.Empty);
                    }
                    else if (commaCount == 1)
                    {
                        d = d.Replace(',', '.');
                    }

                    nullableParam = double.Parse(d, NumberStyles.Any, CultureInfo.InvariantCulture);
                }
            }

            return nullableParam;
        }

        public static bool? GetNullableBool(object param)
        {
            bool? nullableParam = null;

            // As with the integer version, only a boxed bool is accepted; a string such as "true"
            // or an int throws InvalidCastException.
            if (param != null && !(param is DBNull))
            {
                // Convert whatever is the parameter to a pure boolean.
                nullableParam = (bool)param;
            }

            return nullableParam;
        }

        // Return string that contains only printable characters from utf8-encoded string
        // --> Convert , replace NULL and trim starting and ending whitespace from utf8-encoded string
        // Example usage of PhpUTf8Xxx: $text = PhpUtf8::escape_trim(",hello word     ");
        // http://phpdotnet.sourceforge.net/api/structutf8_1_1_utf8.html
        public static string TrimPhpDotNetUtf8(string str)
        {
            if (!IsNullOrWhiteSpace(str))
            {
                // Encoding.Unicode is UTF-16 little-endian, so each char becomes two bytes and a
                // NUL character (U+0000) is a char-aligned pair of zero bytes.
                var bytes = System.Text.Encoding.Unicode.GetBytes(str);

                var buffer = new System.Collections.Generic.List<byte>();

                // Copies bytes up to, but not including, the first NUL character. The i % 2 == 0
                // test keeps the zero pair aligned to a char: 'A' followed by U+0100 gives bytes
                // 41 00 00 01, whose zeros at odd index 1 and index 2 span two chars and do not
                // stop the copy.
                for (var i = 0; i < bytes.Length; i++)
                {
                    // stop if ([0][0]) (two zero-bytes)
                    if (bytes[i] == 0 && ((i + 1 >= bytes.Length || bytes[i + 1] == 0) && i % 2 == 0))
                    {
                        break;
                    }

                    buffer.Add(bytes[i]);

                    // stop if ([0][0]) (two zero-bytes)
                    if ((i + 1 >= bytes.Length) || (bytes[i] == 0 && bytes[i + 1] == 0 && i % 2 == 0))
                    {
                        break;
                    }
                }

                bytes = buffer.ToArray();

                // Decoding the shortened bytes gives the text before the first NUL, so "ab\0cd"
                // becomes "ab", which is then trimmed. Null or whitespace-only input skips all
                // this and is returned as given.
                str = System.Text.Encoding.Unicode.GetString(bytes);

                if (!string.IsNullOrEmpty(str))
                {
                    str = str.Trim();
                }
            }
            
            return str;
        }

        public static string ToFloatingPointString(double? nullableValue)
        {
            // Null maps to an empty string rather than "0".
            if (!nullableValue.HasValue)
            {
                return string.Empty;
            }

            return ToFloatingPointString(nullableValue.Value);
        }

        public static IFormatProvider GetCultureInfo(CultureInfoOptions cultureInfoOptions)
        {
            // Neutral options share a specific culture: en and en_GB both give en-GB, and nl and
            // nl_NL both give nl-NL. Any option without a case falls back to the invariant
            // culture.
            switch (cultureInfoOptions)
            {
                case CultureInfoOptions.CurrentCulture:
                    return CultureInfo.CurrentCulture;
                case CultureInfoOptions.CurrentUICulture:
                    return CultureInfo.CurrentUICulture;
                case CultureInfoOptions.InstalledUICulture:
                    return CultureInfo.InstalledUICulture;
                case CultureInfoOptions.en:
                case CultureInfoOptions.en_GB:
                    return CultureInfo.GetCultureInfo("en-GB");
                case CultureInfoOptions.en_US:
                    return CultureInfo.GetCultureInfo("en-US");
                case CultureInfoOptions.nl:
                case CultureInfoOptions.nl_NL:
                    return CultureInfo.GetCultureInfo("nl-NL");
                case CultureInfoOptions.nl_BE:
                    return CultureInfo.GetCultureInfo("nl-BE");
                default:
                    return CultureInfo.InvariantCulture;
            }
        }

        private static string ToFloatingPointString(double value)
        {
            // The invariant default text can use exponent form for very small or large values; for
            // example, 0.00001 prints as "1E-05".
            var floatingPoint = value.ToString(CultureInfo.InvariantCulture).ToUpper();

            // For 0.00001 the F20 format yields "0.00001000000000000000", and trimming trailing
            // zeros leaves "0.00001". Precision stops at 20 decimals, so any smaller digits are
            // dropped.
            if (floatingPoint.Contains("E"))
            {
                // Converted to a scientific e-xx format, which is not good.
                // So convert to the float with the right amount of 20 decimals and trim the rest
                return string.Format(CultureInfo.InvariantCulture, "{0:F20}", value).TrimEnd('0');
            }
            
            return floatingPoint;
        }

        private static bool IsNullOrWhiteSpace(string value)
        {
            // Trim removes leading and trailing whitespace, so a string of only spaces or tabs
            // counts as empty.
            return string.IsNullOrEmpty(value) || string.IsNullOrEmpty(value.Trim());
        }
    }
}
