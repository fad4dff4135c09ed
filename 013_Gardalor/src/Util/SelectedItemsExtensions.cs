using System.Collections.Generic;

namespace Gardalor.Util
{
    public static class SelectedItemsExtensions
    {
        /// <summary>Exactly these items, as a strict selection (see SelectedItemsStrict).</summary>
        public static SelectedItemsStrict<T> ToSelectedItemsStrict<T>(this IEnumerable<T> items)
        {
            return SelectedItemsStrict<T>.CreateStrictSelective(items);
        }
    }
}
