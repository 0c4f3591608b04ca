// ObservableList: a list that raises CollectionChanged when items are added, removed, replaced or reordered,
// and PropertyChanged for its Count.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Gravity.DataBinding
{
    /// <summary>
    /// Relies on the default Collection constructor wrapping a List&lt;T&gt;, which the casts of
    /// Items in AddRange and Sort require.
    /// </summary>
    public class ObservableList<T> : Collection<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        public event Action<object, NotifyCollectionChangedEventArgs> CollectionChanged;

        public event Action<object, string> PropertyChanged;

        /// <summary>
        /// One Add notification carries all the added items.
        /// </summary>
        public void AddRange(IEnumerable<T> collection)
        {
            // The input is copied first, so any sequence is read only once. The items then go
            // straight into the inner list, skipping InsertItem, so a single Add event is raised,
            // even for an empty input.
            var added = new List<T>(collection);
            ((List<T>)Items).AddRange(added);
            OnCollectionChanged(NotifyCollectionChangedAction.Add, added, null);
        }

        /// <summary>
        /// Sorts by the items' own comparison; the listeners get a Reset.
        /// </summary>
        public void Sort()
        {
            ((List<T>)Items).Sort();
            // The Reset also triggers a Count notification even though Count is unchanged; items
            // without a default comparison make Sort throw.
            OnCollectionChanged(NotifyCollectionChangedAction.Reset, null, null);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            OnCollectionChanged(NotifyCollectionChangedAction.Add, new List<T> { item }, null);
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before it is removed so the Remove event can report it.
            T item = this[index];
            base.RemoveItem(index);
            OnCollectionChanged(NotifyCollectionChangedAction.Remove, null, new List<T> { item });
        }

        protected override void SetItem(int index, T item)
        {
            T old = this[index];
            base.SetItem(index, item);
            OnCollectionChanged(NotifyCollectionChangedAction.Replace, new List<T> { item }, new List<T> { old });
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnCollectionChanged(NotifyCollectionChangedAction.Reset, null, null);
        }

        private void OnCollectionChanged(NotifyCollectionChangedAction action, List<T> newItems, List<T> oldItems)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, newItems, oldItems));
            }
            // Listeners hear CollectionChanged before the Count change; Replace is skipped because
            // it leaves Count unchanged.
            if (action != NotifyCollectionChangedAction.Replace && PropertyChanged != null)
            {
                PropertyChanged(this, "Count");
            }
        }
    }
}
