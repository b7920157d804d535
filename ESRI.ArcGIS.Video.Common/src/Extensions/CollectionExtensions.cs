using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace ESRI.ArcGIS.Video.Common.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Sorts the collection in place by the key, moving items so bound views follow.
        /// </summary>
        public static void Sort<T, TKey>(this ObservableCollection<T> collection, Func<T, TKey> keySelector)
        {
            var sorted = collection.OrderBy(keySelector).ToList();
            for (var i = 0; i < sorted.Count; i++)
            {
                collection.Move(collection.IndexOf(sorted[i]), i);
            }
        }
    }
}
