/*
 * An IDictionary wrapper around Dictionary in which entries can be added only through
 * AddKeyValuePair, which refuses duplicate keys. Every other mutating member throws
 * NotSupportedException and is marked obsolete as an error: direct calls fail to compile, and
 * calls through the interface throw. Lookups, enumeration and TryGetValue pass through to the
 * inner dictionary, and TryMatchValue collects the keys whose values satisfy a predicate.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace U3DTools.StaticData
{
    public class StaticDataDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        public delegate bool ValueMatcher(TValue v);
        private Dictionary<TKey, TValue> m_dic = null;
        public StaticDataDictionary()
        {
            m_dic = new Dictionary<TKey, TValue>();
        }

        /// <summary>
        /// The getter throws KeyNotFoundException for a missing key, as Dictionary does; the setter
        /// always throws.
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                return m_dic[key];
            }
            set
            {
                throw new System.NotSupportedException();
            }
        }
        public int Count { get { return m_dic.Count; } }
        /// <summary>
        /// Reports true even though AddKeyValuePair can still add entries.
        /// </summary>
        public bool IsReadOnly { get { return true; } }
        public ICollection<TKey> Keys { get { return m_dic.Keys; } }
        public ICollection<TValue> Values { get { return m_dic.Values; } }

        public bool ContainsKey(TKey key)
        {
            return m_dic.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return m_dic.GetEnumerator();
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            if(ContainsKey(key))
            {
                value = this[key];
                return true;
            }
            else
            {
                value = default(TValue);
                return false;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_dic.GetEnumerator();
        }

        /// <summary>
        /// Returns false and keeps the existing value when the key is already present.
        /// </summary>
        public bool AddKeyValuePair(TKey key, TValue value)
        {
            if(ContainsKey(key))
                return false;
            m_dic.Add(key, value);
            return true;
        }
        /// <summary>
        /// Tests each value with the matcher in enumeration order. Returns true with the matching
        /// keys, or false with key set to null when nothing matches, including when the dictionary
        /// is empty.
        /// </summary>
        public bool TryMatchValue(out TKey[] key, ValueMatcher matcher)
        {
            List<TKey> lstKeys = new List<TKey>();

            for (int i = 0; i < Count; i++ )
            {
                KeyValuePair<TKey, TValue> element = m_dic.ElementAt(i);
                if(matcher(element.Value))
                {
                    lstKeys.Add(element.Key);
                }  
            }

            if(lstKeys.Count > 0)
            {
                key = lstKeys.ToArray();
                return true;
            }
            else
            {
                key = null;
                return false;
            }
        }

        [System.ObsoleteAttribute("Not open!", true)]
        public void Add(KeyValuePair<TKey, TValue> item) { throw new System.NotSupportedException(); }
        [System.ObsoleteAttribute("Use AddKeyValuePair instead", true)]
        public void Add(TKey key, TValue value) { throw new System.NotSupportedException(); }
        [System.ObsoleteAttribute("Not open!", true)]
        public void Clear() { throw new System.NotSupportedException(); }
        [System.ObsoleteAttribute("Not open!", true)]
        public bool Contains(KeyValuePair<TKey, TValue> item) { throw new System.NotSupportedException(); }
        [System.ObsoleteAttribute("Not open!", true)]
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) { throw new System.NotSupportedException(); }
        [System.ObsoleteAttribute("Not open!", true)]
        public bool Remove(KeyValuePair<TKey, TValue> item) { throw new System.NotSupportedException(); }
        [System.ObsoleteAttribute("Not open!", true)]
        public bool Remove(TKey key) { throw new System.NotSupportedException(); }
    }
}
