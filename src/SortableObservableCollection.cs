/*
 * An ObservableCollection that can reorder its own items by a key. Each item is moved to its place
 * with Move, so bound views see Move notifications and keep their items, rather than a reset.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace mileto
{
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        public void Sort<TKey>(Func<T, TKey> keySelector, ListSortDirection direction)
        {
            T[] sorted = (direction == ListSortDirection.Ascending
                ? this.OrderBy(keySelector)
                : this.OrderByDescending(keySelector)).ToArray();
            for (int i = 0; i < sorted.Length; i++)
            {
                int iOldIndex = IndexOf(sorted[i]);
                if (iOldIndex != i)
                    Move(iOldIndex, i);
            }
        }
    }
}
