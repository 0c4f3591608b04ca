// NotifyCollectionChangedEventArgs: what an observable collection tells its listeners about a change.
using System.Collections;

namespace Gravity.DataBinding
{
    public class NotifyCollectionChangedEventArgs
    {
        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList newItems, IList oldItems)
        {
            Action = action;
            NewItems = newItems;
            OldItems = oldItems;
        }

        public NotifyCollectionChangedAction Action { get; private set; }

        /// <summary>
        /// The items added or put in place (Add, Replace); null otherwise.
        /// </summary>
        public IList NewItems { get; private set; }

        /// <summary>
        /// The items removed or replaced (Remove, Replace); null otherwise.
        /// </summary>
        public IList OldItems { get; private set; }
    }
}
