using System.Globalization;

namespace System
{
    public static class NullableDateTimeExtensions
    {
        /// <summary>
        /// The time in the format (invariant culture); null is empty.
        /// </summary>
        public static string ToString(this DateTime? value, string format)
        {
            return value.HasValue ? value.Value.ToString(format, CultureInfo.InvariantCulture) : string.Empty;
        }

        /// <summary>
        /// The time as UTC: a local time is converted, one of unspecified kind is taken as UTC.
        /// </summary>
        public static DateTime EnsureUtc(this DateTime value)
        {
            return value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : DateTime.SpecifyKind(value, DateTimeKind.Utc);
        }

        public static DateTime? EnsureUtc(this DateTime? value)
        {
            return value.HasValue ? EnsureUtc(value.Value) : (DateTime?)null;
        }
    }
}
