using System.Collections.Generic;
using System.Threading;

namespace Basic.Queues
{
    /// <summary>
    /// A queue between a producing and a consuming thread. Its wait handle is set while it holds items; over
    /// MaxSize items the oldest ones are dropped.
    /// </summary>
    public class DataQueue<T> where T : class
    {
        private readonly Queue<T> _items = new Queue<T>();
        private readonly ManualResetEvent _hasData = new ManualResetEvent(false);

        /// <param name="maxSize">Most items the queue keeps.</param>
        /// <param name="isSizeFixed">Refuse new items when full instead of dropping the oldest.</param>
        /// <param name="isBlocking">Kept for the callers; the queue never blocks its writer.</param>
        public DataQueue(int maxSize, bool isSizeFixed, bool isBlocking)
        {
            MaxSize = maxSize;
            IsSizeFixed = isSizeFixed;
        }

        public int MaxSize { get; set; }

        public bool IsSizeFixed { get; private set; }

        public int Count
        {
            get { lock (_items) return _items.Count; }
        }

        public WaitHandle GetWaitHandle()
        {
            return _hasData;
        }

        public void Enqueue(T item)
        {
            lock (_items)
            {
                if (IsSizeFixed && _items.Count >= MaxSize)
                    return;
                _items.Enqueue(item);
                while (_items.Count > MaxSize)
                    _items.Dequeue();
                _hasData.Set();
            }
        }

        /// <summary>The oldest item, or null when the queue is empty.</summary>
        public T Dequeue()
        {
            lock (_items)
            {
                var item = _items.Count > 0 ? _items.Dequeue() : null;
                if (_items.Count == 0)
                    _hasData.Reset();
                return item;
            }
        }

        public void Clear()
        {
            lock (_items)
            {
                _items.Clear();
                _hasData.Reset();
            }
        }
    }
}
