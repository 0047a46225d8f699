// Stand-in for RotaryHeart's SerializableDictionaryBase: a dictionary kept in two serialized lists.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RotaryHeart.Lib.SerializableDictionary
{
    /// <summary>
    /// RotaryHeart's class works as a full dictionary; this stub has only the indexer and
    /// enumeration, and finds keys by a linear search.
    /// </summary>
    [Serializable]
    public class SerializableDictionaryBase<TKey, TValue>
    {
        [SerializeField] List<TKey> keys = new List<TKey>();
        [SerializeField] List<TValue> values = new List<TValue>();

        public TValue this[TKey key]
        {
            get
            {
                int i = IndexOf(key);
                if (i < 0)
                    throw new KeyNotFoundException("The given key '" + key + "' was not present in the dictionary.");
                return values[i];
            }
            set
            {
                int i = IndexOf(key);
                if (i < 0)
                {
                    keys.Add(key);
                    values.Add(value);
                }
                else
                    values[i] = value;
            }
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            for (int i = 0; i < keys.Count; i++)
                yield return new KeyValuePair<TKey, TValue>(keys[i], values[i]);
        }

        int IndexOf(TKey key)
        {
            return keys.FindIndex(k => EqualityComparer<TKey>.Default.Equals(k, key));
        }
    }
}
