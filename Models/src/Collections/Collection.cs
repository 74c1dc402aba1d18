/*
 * Serves as the base for the entity collections. It hooks each item's PropertyChanged as the item
 * is added and unhooks it as the item leaves. Those changes are raised again through this class's
 * own PropertyChanged event, and each subclass supplies an id lookup through get.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Models.Collections
{
    public abstract class Collection<T> : ObservableCollection<T>
        where T : INotifyPropertyChanged
    {
        public Collection(List<T> list) : base(list)
        {
        }

        public Collection() : base()
        {
        }

        /// <summary>
        /// Replace events carry both NewItems and OldItems, so the incoming item is hooked and the
        /// outgoing one unhooked in one call; a null item fails the is test and is skipped.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var newItem in e.NewItems)
                {
                    if (newItem is INotifyPropertyChanged)
                    {
                        ((INotifyPropertyChanged)newItem).PropertyChanged += Item_PropertyChanged;
                    }
                }
            }

            if (e.OldItems != null)
            {
                foreach (var oldItem in e.OldItems)
                {
                    if (oldItem is INotifyPropertyChanged)
                    {
                        ((INotifyPropertyChanged)oldItem).PropertyChanged -= Item_PropertyChanged;
                    }
                }
            }

            // Subscriptions change before the base raises CollectionChanged, so that event's
            // handlers already see new items wired.
            base.OnCollectionChanged(e);
        }

        /// <summary>
        /// Clear raises a Reset that carries no OldItems, so the items are unsubscribed here first.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                item.PropertyChanged -= Item_PropertyChanged;
            }
            base.ClearItems();
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The item, not the collection, is passed on as sender, so listeners can tell which
            // entity changed.
            OnPropertyChanged(sender, e);
        }

        private PropertyChangedEventHandler propertyEvent;

        /// <summary>
        /// This event is separate from the base collection's Count and indexer notifications, which
        /// go through the base class's own event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Builds the combined delegate and stores it with CompareExchange only if
            // propertyEvent still holds the value it was built from; otherwise it retries, so
            // concurrent subscribes are not lost.
            add
            {
                PropertyChangedEventHandler current = propertyEvent;
                PropertyChangedEventHandler initialValue;
                do
                {
                    initialValue = current;
                    PropertyChangedEventHandler newValue = (PropertyChangedEventHandler)Delegate.Combine(initialValue, value);
                    current = System.Threading.Interlocked.CompareExchange(ref propertyEvent, newValue, initialValue);
                }
                while (current != initialValue);
            }

            // Uses the same retry loop as add; removing a handler that was never added leaves the
            // delegate unchanged.
            remove
            {
                PropertyChangedEventHandler current = propertyEvent;
                PropertyChangedEventHandler initialValue;
                do
                {
                    initialValue = current;
                    PropertyChangedEventHandler newValue = (PropertyChangedEventHandler)Delegate.Remove(initialValue, value);
                    current = System.Threading.Interlocked.CompareExchange(ref propertyEvent, newValue, initialValue);
                }
                while (current != initialValue);
            }
        }

        protected void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reading the field once means an unsubscribe after the null check cannot leave a null
            // handler to call.
            PropertyChangedEventHandler handler = propertyEvent;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Subclasses return the first item with a matching Id or null; Filter and Subtasks throw
        /// NotSupportedException instead.
        /// </summary>
        public abstract Entities.Model get(string id);
    }
}
