/*
 * Caches values by key behind a single lock on the dictionary. A missing value is created through
 * a per-cache function or a per-call factory, and all held values are disposed when the cache is
 * disposed. CacheKey pairs a type with a name, and CacheExtensions uses it to keep one object per
 * type and name, asking the container for any not yet cached. Factories run while the lock is
 * held, so a concurrent reader waits for a value being created rather than making it twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVo.FieldSoftware.IocContainer;

namespace CalvaVo.FieldSoftware.Collections
{
    /// <summary>
    /// Keeps values by key, creates missing ones on demand and disposes what it holds.
    /// </summary>
    public partial class Cache<TKey, TValue> : IDisposable
    {
        private readonly Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();
        private readonly Func<TKey, TValue> onMissing;

        public Cache()
        {
        }

        public Cache(Func<TKey, TValue> onMissing)
        {
            this.onMissing = onMissing;
        }

        public TValue this[TKey key]
        {
            get
            {
                lock (items)
                {
                    TValue value;
                    if (!items.TryGetValue(key, out value))
                    {
                        // A cache built without a function cannot create values, so reading an
                        // absent key throws, with the key's ToString in the message.
                        if (onMissing == null)
                            throw new KeyNotFoundException(key + " is not in the cache");
                        // The value is stored before it is returned, so the function runs once per
                        // key while the entry stays. If the function throws, nothing is stored and
                        // the next read tries again.
                        items[key] = value = onMissing(key);
                    }
                    return value;
                }
            }
            set
            {
                lock (items)
                    items[key] = value;
            }
        }

        /// <summary>
        /// The value of the key, made by the cache's function when missing.
        /// </summary>
        public TValue Get(TKey key)
        {
            return this[key];
        }

        public T Get<T>(TKey key, Func<T> create) where T : TValue
        {
            lock (items)
            {
                TValue value;
                if (!items.TryGetValue(key, out value))
                    items[key] = value = create();
                // The cast throws InvalidCastException when the key already holds a value that is
                // not a T.
                return (T)value;
            }
        }

        /// <summary>
        /// Get, for a value made as a T and kept as the cache's TBase (its value type).
        /// </summary>
        public T Get<T, TBase>(TKey key, Func<T> create) where T : TBase
        {
            // The casts through object let T, which is bound only to TBase, pass into and out of
            // TValue; they fail at run time if T is not a TValue.
            return (T)(object)Get(key, () => (TValue)(object)create());
        }

        public bool ContainsKey(TKey key)
        {
            lock (items)
                return items.ContainsKey(key);
        }

        public bool Remove(TKey key)
        {
            lock (items)
                return items.Remove(key);
        }

        public void Dispose()
        {
            TValue[] values;
            lock (items)
            {
                values = items.Values.ToArray();
                items.Clear();
            }
            // Values are disposed from a snapshot after the lock is released, so the cache is
            // already empty and other threads are not held while the values dispose.
            foreach (var value in values)
                value.SafeDispose();
        }
    }

    /// <summary>
    /// The key of a shared object: its type and an optional name.
    /// </summary>
    public class CacheKey
    {
        public CacheKey(Type type, string name)
        {
            Type = type;
            // Turning null into empty makes (T, null) and (T, "") the same key, so Set<T> and
            // Get<T>() below reach the same entry.
            Name = name ?? string.Empty;
        }

        public Type Type { get; private set; }
        public string Name { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as CacheKey;
            return other != null && other.Type == Type && other.Name == Name;
        }

        public override int GetHashCode()
        {
            return Type.GetHashCode() ^ Name.GetHashCode();
        }

        public override string ToString()
        {
            return Type.Name + ":" + Name;
        }
    }

    /// <summary>
    /// The shared objects of a program, kept by type (and name): a missing one is made by the
    /// container.
    /// </summary>
    public static class CacheExtensions
    {
        public static T Get<T>(this Cache<CacheKey, object> cache)
        {
            return cache.Get<T>(string.Empty);
        }

        public static T Get<T>(this Cache<CacheKey, object> cache, string name)
        {
            var value = cache.Get(new CacheKey(typeof(T), name), () => (object)(string.IsNullOrEmpty(name) ? Container.Instance.GetInstance<T>() : Container.Instance.GetInstance<T>(name)));
            // A key that is present with a null value, for example after Set<T>(null), is not
            // created again and comes back as default(T).
            return value is T ? (T)value : default(T);
        }

        public static void Set<T>(this Cache<CacheKey, object> cache, T value)
        {
            cache[new CacheKey(typeof(T), null)] = value;
        }

        public static bool ContainsEntry<T>(this Cache<CacheKey, object> cache)
        {
            return cache.ContainsKey(new CacheKey(typeof(T), null));
        }

        public static bool ContainsEntry<T>(this Cache<CacheKey, object> cache, string name)
        {
            return cache.ContainsKey(new CacheKey(typeof(T), name));
        }

        public static void Remove<T>(this Cache<CacheKey, object> cache)
        {
            cache.Remove(new CacheKey(typeof(T), null));
        }

        public static void Remove<T>(this Cache<CacheKey, object> cache, string name)
        {
            cache.Remove(new CacheKey(typeof(T), name));
        }
    }
}
