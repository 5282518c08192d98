/*
 * Groups values under a key, creating a key's list on its first added value; duplicates and
 * insertion order are kept within each list.
 */
using System.Collections.Generic;

namespace CalvaVo.FieldSoftware.Collections
{
    /// <summary>
    /// A dictionary holding a list of values per key.
    /// </summary>
    public class MultiDictionary<TKey, TValue> : Dictionary<TKey, List<TValue>>
    {
        public void AddValue(TKey key, TValue value)
        {
            List<TValue> values;
            if (!TryGetValue(key, out values))
                this[key] = values = new List<TValue>();
            values.Add(value);
        }

        public bool Contains(TKey key, TValue value)
        {
            List<TValue> values;
            // A null key returns false here instead of reaching TryGetValue.
            return key != null && TryGetValue(key, out values) && values.Contains(value);
        }
    }
}
