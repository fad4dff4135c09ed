/*
 * Hands out items in round-robin order: TryGetNextItem takes the head and puts it back at the
 * tail, so repeated calls cycle through the items. Enqueue, TryGetNextItem and RemoveItem share
 * one lock; RemoveItem and Clear replace the inner queue instead of changing it.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace CommonTools.Structures
{
    public class CircularConcurrentQueue<T>
    {
        private ConcurrentQueue<T> _queue;
        private readonly object _sync = new object();

        public int Count
        { get { return _queue.Count; } }

        public CircularConcurrentQueue()
        {
            _queue = new ConcurrentQueue<T>();
        }

        /// <summary>
        /// return next element in Queue, loop it if neccesary
        /// </summary>
        public bool TryGetNextItem(out T item)
        {
            item = default(T);
            if (_queue.IsEmpty) return false;

            lock (_sync)
            {
                // The IsEmpty check runs outside the lock, so this dequeue can still fail if
                // another caller drained the queue, leaving item at default. Otherwise, with A,B,C
                // the call returns A and leaves B,C,A.
                if (!_queue.TryDequeue(out item)) return false;
                _queue.Enqueue(item);
            }
            return true;
        }

        /// <summary>
        /// Add item at end of list
        /// </summary>
        public void Enqueue(T item)
        {
            lock (_sync)
            {
                _queue.Enqueue(item);
            }
        }

        public bool TryPeek(out T item)
        {
            return _queue.TryPeek(out item);
        }

        public bool TryDequeue(out T item)
        {
            return _queue.TryDequeue(out item);
        }

        public void Clear()
        {
            _queue = new ConcurrentQueue<T>();
        }

        public void RemoveItem(T item)
        {
            lock (_sync)
            {
                var list = _queue.ToArray().ToList();
                list.Remove(item);

                _queue = new ConcurrentQueue<T>(list);
            }
        }
    }
}
