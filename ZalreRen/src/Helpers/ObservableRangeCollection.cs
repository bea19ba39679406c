/*
 * Lets a batch of items be added or swapped in with a single Reset notification instead of one Add
 * event per item. AddRange and Reset write to the protected Items list, which raises nothing.
 * Count, Item[] and Reset notifications are then raised once at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZalreRen.Helpers
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {

        public ObservableRangeCollection() : base()
        {
        }
        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
        {
        }
        public ObservableRangeCollection(List<T> list) : base(list)
        {
        }

        /// <summary>
        /// Adds the range.
        /// </summary>
        /// <param name="range">Range.</param>
        public void AddRange(IEnumerable<T> range)
        {
            foreach (var item in range)
            {
                Items.Add(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            // Reset makes bound views reload the whole list, because the added items are not
            // reported one by one.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        public void Reset(IEnumerable<T> range)
        {
            Items.Clear();
            AddRange(range);
        }
    }
}
