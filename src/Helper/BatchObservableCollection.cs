/*
 * Collects many added items under a single collection-changed notification. AddRange and
 * ReplaceAll set a flag that makes the OnCollectionChanged override drop per-item events, add the
 * items, clear the flag in a finally block, and then raise one Reset event. The lock keeps two
 * batches from interleaving on the flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace ElraBex.Helper
{
    public class BatchObservableCollection<T> : ObservableCollection<T>
    {
        private bool _suppressOnCollectionChanged = false;
        private readonly object _suppressLock = new object();
        
        public BatchObservableCollection() : base()
        {
        }

        public BatchObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        /// <summary>
        /// While the flag is set, every collection-changed event is dropped, but the base class
        /// still raises property-changed notifications such as Count for each item.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if(_suppressOnCollectionChanged)
            {
                return;
            }
            base.OnCollectionChanged(e);
        }

        public void AddRange(IEnumerable<T> list)
        {
            ArgumentNullException.ThrowIfNull(list, nameof(list));

            lock (_suppressLock)
            {
                _suppressOnCollectionChanged = true;
                try
                {
                    foreach (var item in list)
                    {
                        base.Add(item);
                    }
                }
                finally
                {
                    _suppressOnCollectionChanged = false;
                }
            }
            // Reset is raised even for an empty list, so listeners re-read the whole collection
            // after any call.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void ReplaceAll(IEnumerable<T> list)
        {
            ArgumentNullException.ThrowIfNull(list, nameof(list));

            lock (_suppressLock)
            {
                _suppressOnCollectionChanged = true;
                try
                {
                    // Clear's own Reset event is swallowed too, so listeners see one Reset
                    // covering the clear and the refill.
                    Clear();
                    foreach (var item in list)
                    {
                        base.Add(item);
                    }
                }
                finally
                {
                    _suppressOnCollectionChanged = false;
                }
            }
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
