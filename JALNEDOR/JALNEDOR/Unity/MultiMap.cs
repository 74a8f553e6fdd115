/*
 * Maps each key to a list of values, with keys kept in sorted order by a SortedDictionary. A value
 * may appear more than once under a key. Remove(t, k) drops the key once its list is empty, so Add
 * and Remove never leave an empty list stored.
 */
using System.Collections.Generic;
using System.Linq;

namespace JALNEDOR.Unity
{
    public class MultiMap<T, K>
    {
        readonly SortedDictionary<T, List<K>> dictionary = new SortedDictionary<T, List<K>>();

        public SortedDictionary<T, List<K>>.KeyCollection Keys
        {
            get
            {
                return this.dictionary.Keys;
            }
        }

        /// <summary>
        /// A new list is created the first time a key is used. Assigning the list back is harmless
        /// when it already exists.
        /// </summary>
        public void Add(T t, K k)
        {
            List<K> list;
            dictionary.TryGetValue(t, out list);
            if (list == null)
            {
                list = new List<K>();
            }
            list.Add(k);
            this.dictionary[t] = list;
        }

        public bool Remove(T t, K k)
        {
            List<K> list;
            dictionary.TryGetValue(t, out list);
            if (list == null)
            {
                return false;
            }
            // List.Remove removes only the first equal value, so each duplicate needs its own
            // call.
            if (!list.Remove(k))
            {
                return false;
            }
            if (list.Count == 0)
            {
                this.dictionary.Remove(t);
            }
            return true;
        }

        public bool Remove(T t)
        {
            return this.dictionary.Remove(t);
        }

        /// <summary>
        /// Returns a copy, so changing the array does not touch the map. A missing key gives an
        /// empty array.
        /// </summary>
        public K[] GetAll(T t)
        {
            List<K> list;
            dictionary.TryGetValue(t, out list);
            if (list == null)
            {
                return new K[0];
            }
            List<K> Kclls = new List<K>();

            foreach (var item in list)
            {
                Kclls.Add(item);
            }

            return Kclls.ToArray();
        }

        /// <summary>
        /// Returns the stored list itself, or null for a missing key. Emptying the list through
        /// this reference bypasses the key removal done in Remove.
        /// </summary>
        public List<K> this[T t]
        {
            get
            {
                List<K> list;
                this.dictionary.TryGetValue(t, out list);
                return list;
            }
        }

        public K GetOne(T t)
        {
            List<K> list;
            this.dictionary.TryGetValue(t, out list);
            if (list != null && list.Count > 0)
            {
                return list[0];
            }
            return default(K);
        }

        public bool Contains(T t, K k)
        {
            List<K> list;
            this.dictionary.TryGetValue(t, out list);
            if (list == null)
            {
                return false;
            }
            return list.Contains(k);
        }
    }
}
