/*
 * A Dictionary holds the values and a List holds the keys in insertion order. Every public member
 * takes the lock on that Dictionary, so several threads always see the two in step. Keys and
 * Values build their arrays only when read, and Changed discards them on any write.
 */
using System.Collections.Generic;

namespace AlsaVik
{
    /// <summary>
    /// Dictionary that keeps insertion order and is shared by several threads. A missing key reads
    /// as the default value; Keys and Values are arrays in that order, made again after a change.
    /// </summary>
    public class xDictionary<TKey, TValue>
    {
        private Dictionary<TKey, TValue> Items = new Dictionary<TKey, TValue>();
        private List<TKey> Order = new List<TKey>();
        private TKey[] KeyArray;
        private TValue[] ValueArray;

        public TValue this[TKey Key]
        {
            get
            {
                lock (Items)
                {
                    TValue Value;
                    return Items.TryGetValue(Key, out Value) ? Value : default(TValue);
                }
            }
            set
            {
                lock (Items)
                {
                    // Only a new key is appended to Order, so overwriting an existing key keeps
                    // its place: setting a, b, then a again gives Keys a, b.
                    if (!Items.ContainsKey(Key)) Order.Add(Key);
                    Items[Key] = value;
                    Changed();
                }
            }
        }

        public int Count
        {
            get { lock (Items) return Items.Count; }
        }

        public TKey[] Keys
        {
            get { lock (Items) return KeyArray ?? (KeyArray = Order.ToArray()); }
        }

        public TValue[] Values
        {
            get
            {
                lock (Items)
                {
                    if (ValueArray == null)
                        ValueArray = Order.ConvertAll(Key => Items[Key]).ToArray();
                    return ValueArray;
                }
            }
        }

        public void Add(TKey Key, TValue Value)
        {
            lock (Items)
            {
                // Dictionary.Add throws on a duplicate or null key before Order is touched, so a
                // failed Add leaves both collections as they were.
                Items.Add(Key, Value);
                Order.Add(Key);
                Changed();
            }
        }

        public bool Remove(TKey Key)
        {
            lock (Items)
            {
                if (!Items.Remove(Key)) return false;
                Order.Remove(Key);
                Changed();
                return true;
            }
        }

        public bool ContainsKey(TKey Key)
        {
            lock (Items) return Items.ContainsKey(Key);
        }

        public void Clear()
        {
            lock (Items)
            {
                Items.Clear();
                Order.Clear();
                Changed();
            }
        }

        private void Changed()
        {
            // Both caches are dropped on every change, even an overwrite of an existing key,
            // because Values would otherwise still report the old value.
            KeyArray = null;
            ValueArray = null;
        }
    }
}
