using System.Collections.Generic;

namespace Configurator.Common
{
    /// <summary>The neighbours of an item in a list (the lists' selection moves to one when the item is removed).</summary>
    internal static class CollectionExtensions
    {
        /// <summary>The item after the given one; default when it is the last or not in the list.</summary>
        public static T NextOrDefault<T>(this IList<T> items, T item)
        {
            var index = items.IndexOf(item);
            return index >= 0 && index + 1 < items.Count ? items[index + 1] : default(T);
        }

        /// <summary>The item before the given one; default when it is the first or not in the list.</summary>
        public static T PreviousOrDefault<T>(this IList<T> items, T item)
        {
            var index = items.IndexOf(item);
            return index > 0 ? items[index - 1] : default(T);
        }
    }
}
