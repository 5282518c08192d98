/*
 * Two sequence helpers: ForEach runs the action on each item as the sequence is enumerated.
 * DelimitStrings joins the items with string.Join, so an empty sequence gives an empty string.
 */
using System;
using System.Collections.Generic;

namespace CalvaVo.FieldSoftware
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action on each item in turn.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
                action(item);
        }

        public static string DelimitStrings(this IEnumerable<string> items, string delimiter)
        {
            return string.Join(delimiter, items);
        }
    }
}
