using System;
using System.Collections;
using System.Collections.Generic;

namespace Gardalor
{
    /// <summary>
    /// A sequence of referenced items that owns one reference to each: disposing the sequence releases them.
    /// </summary>
    public class ReferencedEnumerable<T> : IEnumerable<T>, IDisposable where T : IReferencedData
    {
        protected readonly List<T> Items = new List<T>();
        private bool _disposed;

        public int Count
        {
            get { return Items.Count; }
        }

        public T this[int index]
        {
            get { return Items[index]; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            foreach (var item in Items)
                item.Dispose();
            Items.Clear();
        }
    }

    /// <summary>
    /// A list of referenced items: Add keeps its own reference to the item (the caller may dispose its own),
    /// CreateReferencedListCopy gives a list with new references to the same items.
    /// </summary>
    public class ReferencedList<T> : ReferencedEnumerable<T> where T : IReferencedData
    {
        public void Add(T item)
        {
            Items.Add((T)item.CreateReferencedCopy());
        }

        public ReferencedList<T> CreateReferencedListCopy()
        {
            var copy = new ReferencedList<T>();
            foreach (var item in Items)
                copy.Add(item);
            return copy;
        }
    }
}
