/*
 * Builds a LazyDictionary from the sequence, keyed by keySelector and given onMissing; when two
 * items share a key, the later item replaces the earlier one.
 */
using System;
using System.Collections.Generic;
using CalvaVo.FieldSoftware.Collections;

namespace CalvaVo.FieldSoftware.RouteReading
{
	public static class IEnumerableExtensions
	{
		public static IDictionary<TKey, TValue> ToLazyDictionary<TKey, TValue>(this IEnumerable<TValue> list, Func<TValue, TKey> keySelector, Func<TKey, TValue> onMissing)
		{
			var results = new LazyDictionary<TKey, TValue>(onMissing);
			foreach (var key in list) {
				results[keySelector(key)] = key;
			}
			return results;
		}
	}
}
