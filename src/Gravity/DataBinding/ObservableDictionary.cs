// ObservableDictionary: a dictionary that raises CollectionChanged, with the entries as boxed KeyValuePairs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Gravity.DataBinding
{
    /// <summary>
    /// Wraps a private Dictionary and routes every change through Add, Remove, Clear or the indexer
    /// setter, so each change raises one CollectionChanged after the inner dictionary has been
    /// updated. Listeners receive the entries as boxed KeyValuePair objects inside one-item lists.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged
    {
        private readonly Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();

        public event Action<object, NotifyCollectionChangedEventArgs> CollectionChanged;

        public int Count { get { return dictionary.Count; } }

        /// <summary>
        /// Keys and Values are the inner dictionary's live collections, so they reflect later
        /// changes, and changing the dictionary while enumerating them throws.
        /// </summary>
        public ICollection<TKey> Keys { get { return dictionary.Keys; } }

        public ICollection<TValue> Values { get { return dictionary.Values; } }

        /// <summary>
        /// Setting a new key is an Add; setting an existing key is a Replace carrying the old entry.
        /// </summary>
        public TValue this[TKey key]
        {
            // A missing key throws KeyNotFoundException from the inner dictionary; use TryGetValue
            // to probe for a key.
            get { return dictionary[key]; }
            set
            {
                TValue old;
                // The old value is read first so the Replace event can carry it: setting key 3
                // from 10 to 20 sends NewItems [(3, 20)] and OldItems [(3, 10)].
                if (dictionary.TryGetValue(key, out old))
                {
                    dictionary[key] = value;
                    OnCollectionChanged(NotifyCollectionChangedAction.Replace, new KeyValuePair<TKey, TValue>(key, value), new KeyValuePair<TKey, TValue>(key, old));
                }
                else
                {
                    Add(key, value);
                }
            }
        }

        public void Add(TKey key, TValue value)
        {
            // A duplicate or null key throws here, before any event is raised, so listeners never
            // hear of a failed add.
            dictionary.Add(key, value);
            OnCollectionChanged(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value), null);
        }

        public bool Remove(TKey key)
        {
            TValue old;
            // A missing key returns false and raises nothing; this lookup also captures the value
            // that the Remove event reports.
            if (!dictionary.TryGetValue(key, out old))
            {
                return false;
            }
            dictionary.Remove(key);
            OnCollectionChanged(NotifyCollectionChangedAction.Remove, null, new KeyValuePair<TKey, TValue>(key, old));
            return true;
        }

        public void Clear()
        {
            dictionary.Clear();
            // Reset carries no items, so listeners must rebuild from the dictionary; it is raised
            // even when the dictionary was already empty.
            OnCollectionChanged(NotifyCollectionChangedAction.Reset, null, null);
        }

        public bool ContainsKey(TKey key)
        {
            return dictionary.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return dictionary.TryGetValue(key, out value);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return dictionary.GetEnumerator();
        }

        #region ICollection<KeyValuePair>
        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly { get { return false; } }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).Contains(item);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).CopyTo(array, arrayIndex);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes the entry only when both the key and the value match, then goes through
            // Remove(key) so the Remove event still fires.
            return ((ICollection<KeyValuePair<TKey, TValue>>)this).Contains(item) && Remove(item.Key);
        }
        #endregion

        private void OnCollectionChanged(NotifyCollectionChangedAction action, object newItem, object oldItem)
        {
            if (CollectionChanged != null)
            {
                // No event args are built when there are no subscribers. A boxed pair is never
                // null, so these checks only turn a null passed by the caller into a null list.
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(action,
                    newItem == null ? null : new List<object> { newItem },
                    oldItem == null ? null : new List<object> { oldItem }));
            }
        }
    }
}
