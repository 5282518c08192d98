/*
 * Turns text into numbers, booleans and times without throwing. Each parser uses TryParse with the
 * invariant culture, so "1.5" reads the same under any locale, and null or unparsable text gives
 * null. Truncate shortens text, and CombinePaths joins path parts.
 */
using System;
using System.Globalization;
using System.IO;

namespace CalvaVo.FieldSoftware
{
    /// <summary>
    /// Parses strings into values: null when the text is null or does not parse.
    /// </summary>
    public static class StringConversionExtensions
    {
        public static int? ToInt32(this string value)
        {
            int result;
            // NumberStyles.Integer allows surrounding white space and a sign, so " -12 " gives
            // -12, while "1,000" and "1.5" give null.
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : (int?)null;
        }

        public static uint? ToUInt32(this string value)
        {
            uint result;
            return uint.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : (uint?)null;
        }

        public static ushort? ToUInt16(this string value)
        {
            ushort result;
            return ushort.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : (ushort?)null;
        }

        public static byte? ToByte(this string value)
        {
            byte result;
            // A value out of range gives null, as "256" and "-1" do.
            return byte.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : (byte?)null;
        }

        public static double? ToDouble(this string value)
        {
            double result;
            // NumberStyles.Float takes a decimal point and an exponent ("1e3" gives 1000) but no
            // group separators.
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : (double?)null;
        }

        public static bool? ToBoolean(this string value)
        {
            bool result;
            // Accepts "true" or "false" in any case; "1" gives null.
            return bool.TryParse(value, out result) ? result : (bool?)null;
        }

        public static DateTime? ToDateTime(this string value)
        {
            DateTime result;
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result : (DateTime?)null;
        }

        /// <summary>
        /// The text cut to at most the given length; null stays null.
        /// </summary>
        public static string Truncate(this string value, int length)
        {
            // "abcdef".Truncate(3) is "abc"; text of the given length or shorter is returned as it
            // is.
            return value == null || value.Length <= length ? value : value.Substring(0, length);
        }
    }

    public static class PathExtensions
    {
        public static string CombinePaths(params string[] paths)
        {
            // Starting from empty text, the first part stays relative, unlike
            // DirectoryInfoExtensions.Combine. A rooted later part replaces everything before it,
            // and no parts at all give empty text.
            var result = string.Empty;
            foreach (var path in paths)
                result = Path.Combine(result, path);
            return result;
        }
    }
}
