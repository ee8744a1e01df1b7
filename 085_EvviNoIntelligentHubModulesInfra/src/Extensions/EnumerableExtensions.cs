/*
 * Copies a sequence into a new ObservableCollection by enumerating it once and adding each item in
 * order; later changes to the source are not reflected.
 */
using System.Collections.ObjectModel;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions
{
    public static class EnumerableExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> enumerable)
        {
            var observableCollection = new ObservableCollection<T>();
            foreach (var item in enumerable)
            {
                observableCollection.Add(item);
            }
            return observableCollection;
        }
    }
}
