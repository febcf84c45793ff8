/*
 * Pairs a value with an integer position, and both properties raise ReactiveUI change
 * notifications when reassigned.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;

namespace Customizer.Models
{
    public class IndexedItem<T> : ReactiveObject
    {
        [Reactive]
        public int Index { get; set; }

        [Reactive]
        public T Item { get; set; }

        /// <summary>
        /// Stores the item and index exactly as given, without checking the index against any
        /// range.
        /// </summary>
        public IndexedItem(T item, int index)
        {
            this.Item = item;
            this.Index = index;
        }
    }
}
