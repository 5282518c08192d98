/*
 * A Dictionary whose own indexer, when it reads a missing key, fills it with a value and keeps it,
 * so a read can add an entry. For example, with key => string.Empty, reading "Baud" from an empty
 * instance returns "" and leaves Count at 1.
 */
using System;
using System.Collections.Generic;

namespace CalvaVo.FieldSoftware.Collections
{
    /// <summary>
    /// A dictionary whose indexer fills a missing key from OnMissing (or default(TValue) when there
    /// is none) and keeps it.
    /// </summary>
    public class LazyDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IDictionary<TKey, TValue>
    {
        public LazyDictionary()
        {
        }

        public LazyDictionary(Func<TKey, TValue> onMissing)
        {
            OnMissing = onMissing;
        }

        public Func<TKey, TValue> OnMissing { get; set; }

        /// <summary>
        /// This indexer hides the base one rather than overriding it, so a read through a
        /// Dictionary&lt;TKey, TValue&gt; reference still throws KeyNotFoundException for a missing
        /// key.
        /// </summary>
        public new TValue this[TKey key]
        {
            get
            {
                TValue value;
                if (!TryGetValue(key, out value))
                {
                    value = OnMissing != null ? OnMissing(key) : default(TValue);
                    base[key] = value;
                }
                return value;
            }
            set { base[key] = value; }
        }

        /// <summary>
        /// Routes IDictionary reads to the filling indexer above.
        /// </summary>
        TValue IDictionary<TKey, TValue>.this[TKey key]
        {
            get { return this[key]; }
            set { this[key] = value; }
        }
    }
}
