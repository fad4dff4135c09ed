using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.Util
{
    /// <summary>
    /// A selection of items for a search filter: either all items (no filter) or the listed ones.
    /// An empty list with All false selects nothing.
    /// </summary>
    [Serializable]
    public class SelectedItems<T>
    {
        private readonly bool _all;
        private readonly List<T> _items;

        protected SelectedItems(bool all, IEnumerable<T> items)
        {
            _all = all;
            _items = items == null ? new List<T>() : items.ToList();
        }

        /// <summary>True when every item is selected; Items is then empty.</summary>
        public bool All
        {
            get { return _all; }
        }

        public List<T> Items
        {
            get { return _items; }
        }

        public static SelectedItems<T> CreateAll()
        {
            return new SelectedItems<T>(true, null);
        }

        public static SelectedItems<T> CreateNothing()
        {
            return new SelectedItems<T>(false, null);
        }

        public static SelectedItems<T> CreateSelective(params T[] items)
        {
            if (items == null)
                throw new ArgumentNullException("items");
            return new SelectedItems<T>(false, items);
        }
    }

    /// <summary>
    /// A selection that always names its items: there is no "all" form.
    /// </summary>
    [Serializable]
    public class SelectedItemsStrict<T>
    {
        private readonly List<T> _items;

        private SelectedItemsStrict(IEnumerable<T> items)
        {
            _items = items.ToList();
        }

        public List<T> Items
        {
            get { return _items; }
        }

        public static SelectedItemsStrict<T> CreateStrictSelective(IEnumerable<T> items)
        {
            if (items == null)
                throw new ArgumentNullException("items");
            return new SelectedItemsStrict<T>(items);
        }
    }
}
