/*
 * Two AddRange overloads append items one at a time, in enumeration order, to an
 * ObservableCollection or to any IList; a null items sequence does nothing. For an
 * ObservableCollection, each Add raises its own change notification rather than one for the whole
 * batch.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Extensions
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            if (items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        public static void AddRange<T>(this IList<T> collection, IEnumerable<T> items)
        {
            if (items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
