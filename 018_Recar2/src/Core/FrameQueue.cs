/*
 * Fixed-size ring buffer of frame records guarded by one lock. Enqueue writes at _begin and
 * TryDequeue reads at _end, and _count tells a full ring from an empty one, since both have _begin
 * equal to _end. When the ring is full, Enqueue drops the oldest entry and reports the overflow.
 * FrameInfo objects live in the slots and are refilled in place, so a record returned by
 * TryDequeue is overwritten once its slot is written again. Resizing through Capacity rotates the
 * contents so the oldest entry lands at index 0.
 */
#region Using Directives

using System;

using JetBrains.Annotations;

using Dalledor;
using Verify = Dalledor.Verify;

using Recar2.Algorithms;

#endregion

namespace Recar2.Core
{
    /// <summary>Кольцевая очередь кадров</summary>
    internal sealed class FrameQueue
    {
        private readonly object _sync = new object();

        private FrameInfo[] _queue;
        /// <summary>
        /// _begin is the next slot to write and _end the oldest unread slot; both wrap modulo the
        /// array length.
        /// </summary>
        private int _begin;
        private int _end;
        private int _count;
        private int _capacity;

        public int Count
        {
            get { lock (_sync) return _count; }
        }

        public int Capacity
        {
            get => _capacity;
            set
            {
                Verify.Argument.IsNotNegative(value, nameof(value));

                lock (_sync)
                {
                    if (value != _capacity)
                    {
                        FrameInfo[] newQueue = new FrameInfo[value];

                        // Copies from the oldest slot _end to the end of the array, then the part
                        // before _end, so the oldest entry lands at index 0. When shrinking, each
                        // part is cut to fit, which keeps the oldest entries. Example: capacity 4,
                        // _end 1, new capacity 3: slots 1..3 go to 0..2 and slot 0 is dropped.
                        int bytes = _capacity - _end;
                        if (bytes > value)
                            bytes = value;
                        if (bytes > 0)
                            Array.Copy(_queue, _end, newQueue, 0, bytes);
                        if (_end > 0)
                        {
                            int count = bytes;
                            bytes = _end;
                            if (bytes > value - count)
                                bytes = value - count;
                            if (bytes > 0) 
                                Array.Copy(_queue, 0, newQueue, count, bytes);
                        }

                        if (_count > value)
                            _count = value;
                        // With the oldest entry at 0, the next write goes right after the kept
                        // entries; when _count equals value the ring is full and the next write
                        // wraps to 0.
                        _begin = value == 0 ? 0 : _count % value;
                        _end = 0;

                        _queue = newQueue;

                        _capacity = value;
                    }
                }
            }
        }

        public FrameQueue(int capacity)
        {
            Verify.Argument.IsNotNegative(capacity, nameof(capacity));

            _capacity = capacity;
            _queue = new FrameInfo[capacity];

            Clear();
        }

        public void Clear()
        {
            lock (_sync)
            {
                _begin = 0;
                _end = 0;
                _count = 0;
            }
        }

        public bool Enqueue(DateTime created, [CanBeNull] IFrameMetadata metadata)
        {
            var isOverflow = false;

            lock (_sync)
            {
                // Вытеснение самого старого кадра из очереди при переполнении.
                if (_begin == _end && _count != 0)
                {
                    // Advancing _end discards the oldest record, and that slot is the one written
                    // below, because _begin equals the old _end.
                    _end = (_end + 1) % _queue.Length;
                    _count--;

                    isOverflow = true;
                }

                // Это экономит время и память
                var frameInfo = _queue[_begin];
                // A slot holds null until its first write; after that the same FrameInfo is reused
                // for every later write.
                if(frameInfo == null)
                {
                    frameInfo = new FrameInfo();
                    _queue[_begin] = frameInfo;
                }
                frameInfo.SetData(created, metadata);

                _begin = (_begin + 1) % _queue.Length;
                _count++;
            }

            return isOverflow;
        }

        [CanBeNull]
        public FrameInfo TryDequeue()
        {
            lock (_sync)
            {
                if (_count == 0)
                    return null;

                FrameInfo frameInfo = _queue[_end];

                _end = (_end + 1) % _queue.Length;
                _count--;

                return frameInfo;
            }
        }
    }
}
