using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace System
{
    public static class StringExtensions
    {
        /// <summary>
        /// The text trimmed; null stays null.
        /// </summary>
        public static string NullableTrim(this string value)
        {
            return value == null ? null : value.Trim();
        }

        /// <summary>
        /// Whether the text holds anything (neither null nor empty).
        /// </summary>
        public static bool HasValue(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// The text as one CSV field: quoted, with its quotes doubled, when it holds a comma, a
        /// quote or a line break; null is an empty field.
        /// </summary>
        public static string EscapeCsv(this string value)
        {
            if (value == null)
                return string.Empty;
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// The bytes of a hexadecimal text, two digits a byte ("3A04FF"); separators between the
        /// pairs ("3A-04-FF", "3A 04 FF") are passed over.
        /// </summary>
        public static byte[] FromHexString(this string value)
        {
            var digits = new string(value.Where(Uri.IsHexDigit).ToArray());
            if (digits.Length % 2 != 0)
                throw new FormatException("'" + value + "' does not hold whole bytes of hexadecimal digits.");
            var bytes = new byte[digits.Length / 2];
            for (var i = 0; i < bytes.Length; i++)
                bytes[i] = byte.Parse(digits.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return bytes;
        }

        /// <summary>
        /// The text repeated count times ("0".Repeat(3) is "000").
        /// </summary>
        public static string Repeat(this string value, int count)
        {
            var result = new StringBuilder();
            for (var i = 0; i < count; i++)
                result.Append(value);
            return result.ToString();
        }
    }

    public static class DateTimeExtensions
    {
        /// <summary>
        /// Whether the time is set: not null, nor the smallest or largest DateTime.
        /// </summary>
        public static bool IsValid(this DateTime? value)
        {
            return value.HasValue && value.Value != DateTime.MinValue && value.Value != DateTime.MaxValue;
        }
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// Every value of the enum type of the given value.
        /// </summary>
        public static IEnumerable<Enum> GetEnumValues(Enum value)
        {
            return Enum.GetValues(value.GetType()).Cast<Enum>().Distinct(); // an alias is its value once
        }
    }
}
