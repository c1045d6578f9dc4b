using System;
using System.Collections;

namespace Utils
{
    /// <summary>
    /// Carries the items that were added to or removed from an ImpObservableCollection.
    /// </summary>
    public class CollectionItemsChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="items">The items added or removed.</param>
        public CollectionItemsChangedEventArgs(ICollection items)
        {
            this.Items = items;
        }

        /// <summary>
        /// Gets the items added or removed.
        /// </summary>
        public ICollection Items
        {
            get;
            private set;
        }
    }
}
