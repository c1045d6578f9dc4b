using System;
using System.Collections.ObjectModel;

namespace Utils
{
    /// <summary>
    /// An ObservableCollection that also raises ItemsAdded and ItemsRemoved with the items, after
    /// the collection has changed. Clear raises ItemsRemoved with every item it removed.
    /// </summary>
    public class ImpObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Raised after items have been added to the collection.
        /// </summary>
        public event EventHandler<CollectionItemsChangedEventArgs> ItemsAdded;

        /// <summary>
        /// Raised after items have been removed from the collection.
        /// </summary>
        public event EventHandler<CollectionItemsChangedEventArgs> ItemsRemoved;

        /// <summary>
        /// Inserts the item, then raises ItemsAdded with it.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (this.ItemsAdded != null)
            {
                this.ItemsAdded(this, new CollectionItemsChangedEventArgs(new T[] { item }));
            }
        }

        /// <summary>
        /// Removes the item, then raises ItemsRemoved with it.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            this.OnItemsRemoved(new T[] { item });
        }

        /// <summary>
        /// Removes all items, then raises ItemsRemoved with all of them.
        /// </summary>
        protected override void ClearItems()
        {
            T[] items = new T[this.Count];
            this.CopyTo(items, 0);
            base.ClearItems();
            this.OnItemsRemoved(items);
        }

        /// <summary>
        /// Raises the ItemsRemoved event.
        /// </summary>
        void OnItemsRemoved(T[] items)
        {
            if (this.ItemsRemoved != null)
            {
                this.ItemsRemoved(this, new CollectionItemsChangedEventArgs(items));
            }
        }
    }
}
