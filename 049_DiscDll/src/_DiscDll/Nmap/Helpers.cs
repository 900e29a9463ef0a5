/*
 * Provides a rounded integer percentage and a dictionary that can reorder its entries by key or
 * value. Each sort method passes a comparison to Sort, which orders a copied list of the entries,
 * rebuilds the dictionary from it, and returns that list.
 */
using System;
using System.Collections.Generic;

namespace _DiscDll.Nmap
{
    public class Helpers
    {
        /// <summary>
        /// linear percentage using systematic rounding
        /// </summary>
        public static int Percent(int sample, int total)
        {
            // A zero or negative sample or total gives 0, which also avoids dividing by zero.
            if (total <= 0 || sample <= 0)
                return 0;
            // Adding total before dividing by 2 times total rounds halves upward. Examples: 1 of 8
            // gives 208/16 = 13, 1 of 3 gives 203/6 = 33, and 2 of 3 gives 403/6 = 67.
            return (200 * sample + total) / (2 * total);
        }
        public class SortableDictionary <TKey,TValue> : Dictionary<TKey,TValue>
            where TKey: IComparable<TKey>
            where TValue: IComparable<TValue>
        {
        /// <summary>
        /// Copies the entries, sorts the copy, then clears the dictionary and re-adds them in that
        /// order. The returned list holds the sorted order. List.Sort is not stable, so entries
        /// that compare equal may come out in any order.
        /// </summary>
        public List<KeyValuePair<TKey, TValue>> Sort(
            Comparison<KeyValuePair<TKey, TValue>> comparison)
        {
            List<KeyValuePair<TKey, TValue>> aux =
                new List<KeyValuePair<TKey, TValue>>(this);
            aux.Sort(comparison);
            Clear();
            foreach (KeyValuePair<TKey, TValue> dk in aux)
            {
                Add(dk.Key, dk.Value);
            }
            return aux;
        }

        [Obsolete("use SortByKey...() or SortByValue...()")]
        public List<KeyValuePair<TKey, TValue>> Sort() { return SortAscending(); }
        [Obsolete("use SortByKey...() or SortByValue...()")]
        public List<KeyValuePair<TKey, TValue>> SortAscending()
        {
            // Orders by value ascending, the same as SortByValueAscending.
            return Sort(delegate(KeyValuePair<TKey, TValue> first,
                                 KeyValuePair<TKey, TValue> second)
                        {
                            return first.Value.CompareTo(second.Value);
                        });
        }
        [Obsolete("use SortByKey...() or SortByValue...()")]
        public List<KeyValuePair<TKey, TValue>> SortDescending()
        {
            return Sort(delegate(KeyValuePair<TKey,TValue> first,
                                 KeyValuePair<TKey,TValue> second)
                        {
                            // Swapping the arguments reverses the order to value descending.
                            return second.Value.CompareTo(first.Value);
                        });
        }

        public List<KeyValuePair<TKey,TValue>> SortByKey() { return SortByKeyAscending(); }
        public List<KeyValuePair<TKey,TValue>> SortByValue() { return SortByValueAscending(); }

        public List<KeyValuePair<TKey,TValue>> SortByKeyAscending()
        {
            return Sort(delegate(KeyValuePair<TKey,TValue> first,
                                 KeyValuePair<TKey,TValue> second)
                        {
                            return first.Key.CompareTo(second.Key);
                        });
        }

        public List<KeyValuePair<TKey,TValue>> SortByValueAscending()
        {
            return Sort(delegate(KeyValuePair<TKey,TValue> first,
                                 KeyValuePair<TKey,TValue> second)
                        {
                            return first.Value.CompareTo(second.Value);
                        });
        }

        public List<KeyValuePair<TKey, TValue>> SortByKeyDescending()
        {
            return Sort(delegate(KeyValuePair<TKey, TValue> first,
                                 KeyValuePair<TKey, TValue> second)
                        {
                            // Swapping the arguments here gives key descending.
                            return second.Key.CompareTo(first.Key);
                        });
        }

        public List<KeyValuePair<TKey, TValue>> SortByValueDescending()
        {
            return Sort(delegate(KeyValuePair<TKey, TValue> first,
                                 KeyValuePair<TKey, TValue> second)
                        {
                            return second.Value.CompareTo(first.Value);
                        });
        }
        }
    }
}
