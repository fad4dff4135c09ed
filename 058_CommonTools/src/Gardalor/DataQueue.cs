using System;
using System.Collections.Generic;
using System.Threading;
using CommonTools.DataQueue;

namespace Gardalor
{
    /// <summary>
    /// A thread-safe queue between a producer and the worker that reads it. The reader waits on
    /// GetWaitHandle(), which is set while the queue holds data, and takes items in the order they
    /// came. The queue keeps at most MaxItemsSize items: past that it calls _Shrink(), which by
    /// default drops the oldest ones; a queue made with isCapacityFixed refuses new items instead.
    /// Dropped items that are IDisposable are disposed. After Dispose the queue takes nothing and
    /// its wait handle stays set, so a waiting reader wakes and finds it empty.
    /// </summary>
    public class DataQueue<T> : IQueueReader<T>, IQueueWriter<T>, IDisposable
    {
        private readonly object _sync = new object();
        private readonly ManualResetEvent _hasDataEvent = new ManualResetEvent(false);
        private readonly bool _isCapacityFixed;
        private readonly int _denyToEnqueueSize;
        private Queue<T> _items = new Queue<T>();
        private bool _isDisposed;
        private SynchronizationContext _notifyContext;
        private SendOrPostCallback _notifyHandler;
        private bool _notifyOnlyWhenEmpty;

        /// <param name="capacity">Most items the queue keeps.</param>
        /// <param name="isCapacityFixed">When the queue is full, refuse new items instead of dropping old ones.</param>
        /// <param name="useBirthMarksChecker">Kept for the callers; the queue itself does not use it.</param>
        public DataQueue(int capacity, bool isCapacityFixed = false, bool useBirthMarksChecker = false)
        {
            MaxItemsSize = capacity;
            _isCapacityFixed = isCapacityFixed;
        }

        /// <summary>A queue of a named group (the group shows in logs and statistics).</summary>
        public DataQueue(int maxItemsSize, string groupName, bool needFullDecode = false, bool isVisualizatorQueue = false)
            : this(maxItemsSize, 0, groupName, needFullDecode, isVisualizatorQueue)
        {
        }

        /// <param name="denyToEnqueueSize">When greater than zero, items that come while the queue holds this many are refused.</param>
        public DataQueue(int maxItemsSize, int denyToEnqueueSize, string groupName, bool needFullDecode = false, bool isVisualizatorQueue = false)
        {
            MaxItemsSize = maxItemsSize;
            _denyToEnqueueSize = denyToEnqueueSize;
            GroupName = groupName;
        }

        public int MaxItemsSize { get; protected set; }

        public string GroupName { get; set; }

        public bool IsClientServerQueue { get; set; }

        /// <summary>The queued items, oldest first; subclasses replace them when they shrink the queue.</summary>
        protected Queue<T> Items
        {
            get { return _items; }
            set { _items = value ?? new Queue<T>(); }
        }

        public int Count
        {
            get { lock (_sync) return _items.Count; }
        }

        public bool HasData
        {
            get { return Count > 0; }
        }

        public bool IsDisposed
        {
            get { lock (_sync) return _isDisposed; }
        }

        public void Enqueue(T data)
        {
            SynchronizationContext context;
            SendOrPostCallback handler;
            lock (_sync)
            {
                bool full = (_denyToEnqueueSize > 0 && _items.Count >= _denyToEnqueueSize)
                            || (_isCapacityFixed && _items.Count >= MaxItemsSize);
                if (_isDisposed || full)
                {
                    DisposeItem(data);
                    return;
                }
                bool wasEmpty = _items.Count == 0;
                if (!_TryEnqueue(data))
                    return;
                if (_items.Count > MaxItemsSize)
                    _Shrink();
                UpdateEvent();
                handler = _notifyHandler != null && (!_notifyOnlyWhenEmpty || wasEmpty) ? _notifyHandler : null;
                context = _notifyContext;
            }
            if (handler == null)
                return;
            if (context != null)
                context.Post(handler, this);
            else
                handler(this);
        }

        /// <summary>Takes the oldest item, or default(T) when the queue is empty; never waits.</summary>
        public T Dequeue()
        {
            lock (_sync)
            {
                if (_items.Count == 0)
                    return default(T);
                var item = _Dequeue();
                UpdateEvent();
                return item;
            }
        }

        /// <summary>Waits up to the timeout for an item; default(T) if none came.</summary>
        public T Dequeue(int millisecondTimeout)
        {
            _hasDataEvent.WaitOne(millisecondTimeout);
            return Dequeue();
        }

        public T Dequeue(out WaitHandle waitHandle)
        {
            waitHandle = _hasDataEvent;
            return Dequeue();
        }

        public List<T> DequeueAll()
        {
            lock (_sync)
            {
                var all = new List<T>(_items.Count);
                while (_items.Count > 0)
                    all.Add(_Dequeue());
                UpdateEvent();
                return all;
            }
        }

        public List<T> DequeueAll(int millisecondTimeout)
        {
            _hasDataEvent.WaitOne(millisecondTimeout);
            return DequeueAll();
        }

        public List<T> DequeueAll(out WaitHandle waitHandle)
        {
            waitHandle = _hasDataEvent;
            return DequeueAll();
        }

        /// <summary>
        /// After this call each enqueue posts handler (with the queue as its state) to context, or
        /// calls it at once when context is null; with onlyWhenEmpty only an enqueue into an empty
        /// queue does. A null handler stops the notices.
        /// </summary>
        public void SetNotifyData(SynchronizationContext context, SendOrPostCallback handler, bool onlyWhenEmpty)
        {
            lock (_sync)
            {
                _notifyContext = context;
                _notifyHandler = handler;
                _notifyOnlyWhenEmpty = onlyWhenEmpty;
            }
        }

        /// <summary>Set while the queue holds data, and for good once it is disposed.</summary>
        public WaitHandle GetWaitHandle()
        {
            return _hasDataEvent;
        }

        public void Clear()
        {
            lock (_sync)
            {
                while (_items.Count > 0)
                    DisposeItem(_items.Dequeue());
                UpdateEvent();
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                if (_isDisposed)
                    return;
                _isDisposed = true;
                while (_items.Count > 0)
                    DisposeItem(_items.Dequeue());
                _notifyHandler = null;
                _hasDataEvent.Set();
            }
        }

        /// <summary>Adds an item at the tail; false when the item was not taken.</summary>
        protected virtual bool _TryEnqueue(T data)
        {
            _items.Enqueue(data);
            return true;
        }

        /// <summary>
        /// Called when the queue holds more than MaxItemsSize items: drops the oldest ones down to
        /// MaxItemsSize. True when something was removed.
        /// </summary>
        protected virtual bool _Shrink()
        {
            bool removed = false;
            while (_items.Count > MaxItemsSize)
            {
                DisposeItem(_items.Dequeue());
                removed = true;
            }
            return removed;
        }

        protected virtual T _Dequeue()
        {
            return _items.Dequeue();
        }

        private void UpdateEvent()
        {
            if (_items.Count > 0 || _isDisposed)
                _hasDataEvent.Set();
            else
                _hasDataEvent.Reset();
        }

        private static void DisposeItem(T item)
        {
            var disposable = item as IDisposable;
            if (disposable != null)
                disposable.Dispose();
        }
    }
}
