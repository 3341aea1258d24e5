using System.Collections.Generic;
using System.Threading;

namespace AlsaVik
{
    /// <summary>
    /// Locks keyed by value, so two boxes of the same number share one lock.
    /// </summary>
    public class xEntity
    {
        class Entry
        {
            public int Users;
        }

        static Dictionary<object, Entry> sEntries = new Dictionary<object, Entry>();

        public static void Lock(object Key)
        {
            Entry Item;
            lock (sEntries)
            {
                if (!sEntries.TryGetValue(Key, out Item)) sEntries[Key] = Item = new Entry();
                Item.Users++;
            }
            Monitor.Enter(Item);
        }

        /// <summary>
        /// With Remove, the key's entry is dropped once no thread holds or waits for it; without,
        /// it is kept for the next Lock.
        /// </summary>
        public static void Unlock(object Key, bool Remove = false)
        {
            lock (sEntries)
            {
                Entry Item = sEntries[Key];
                Monitor.Exit(Item);
                if (--Item.Users == 0 && Remove) sEntries.Remove(Key);
            }
        }
    }
}
