using System;
using System.Collections.Generic;
using Dalledor.Diagnostics.Logs;

namespace Recar2.Core
{
    /// <summary>
    /// Queue. It invokes the passed delegate asynchronously with limited in concurrency.<para/>
    /// It stores queued args until the method can be invoked.
    /// </summary>
    /// <typeparam name="T">Type of the event args.</typeparam>
    /// <remarks>This class is thread safe.</remarks>
    internal class LimitedConcurrencyEventQueue<T> : IDisposable
    {
        private readonly Action<T> _invokeEvent;
        private readonly object _syncRoot;
        private readonly Queue<T> _queue;
        private readonly int _maxCapacity, _maxConcurrency;
        private int _executingMethodsCount;
        private volatile bool _isDisposed;

        /// <summary>
        /// Queue. It invokes the passed delegate asynchronously with limited in concurrency.<para/>
        /// It stores queued args until the method can be invoked.<para/>
        /// The count of executing methods is controlled to be less than or equal to maxConcurrency.
        /// </summary>
        /// <param name="invokeEvent">The one that will be invoked asynchronously.</param>
        /// <param name="maxCapacity">The maximum number of the pending invokations.</param>
        /// <param name="maxConcurrency">The concurrency value. Optional. Default value is 1.</param>
        /// <exception cref="ArgumentNullException">If the invokeEvent is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// If the maxCapacity is less than zero or the maxConcurrency is not positive.<para/>
        /// </exception>
        public LimitedConcurrencyEventQueue(Action<T> invokeEvent, int maxCapacity, int maxConcurrency = 1)
        {
            Dalledor.Verify.Argument.IsNotNull(invokeEvent, "invokeEvent");
            Dalledor.Verify.Argument.IsNotNegative(maxCapacity, "maxCapacity");
            Dalledor.Verify.Argument.IsPositive(maxConcurrency, "maxConcurrency");

            _invokeEvent = invokeEvent;
            _maxCapacity = maxCapacity;
            _maxConcurrency = maxConcurrency;

            _queue = new Queue<T>(maxCapacity);
            _syncRoot = new object();
        }

        /// <summary>
        /// Try to add the method to its execution.
        /// </summary>
        /// <param name="eventArgs">The eventArgs.</param>
        /// <param name="argPriority">The priority of the event args.</param>
        /// <returns>
        /// true if the eventArgs have been added, false if this queue is full.
        /// </returns>
        public bool TryAddEvent(T eventArgs, EventArgPriority argPriority)
        {
            lock (_syncRoot)
            {
                if (IsDisposed)
                {
                    return false;
                }

                // Free slot: runs the call at once and never queues it, so the queue only fills
                // while all slots are busy.
                if (_executingMethodsCount < _maxConcurrency)
                {
                    _executingMethodsCount++;
                    Execute(eventArgs);
                }
                else
                {
                    if (_queue.Count >= _maxCapacity)
                        return false;
                    // Low-priority args are rejected once the queue is over 70% full, which leaves
                    // room for normal ones; e.g. capacity 10 takes low ones only while 7 or fewer
                    // are waiting.
                    if (argPriority == EventArgPriority.LowPriority && _queue.Count > 0.7 * _maxCapacity)
                        return false;

                    _queue.Enqueue(eventArgs);
                }
            }

            return true;
        }

        private void Execute(T eventArgs)
        {
            // Delegate BeginInvoke runs on the thread pool and works only on .NET Framework, not
            // on .NET Core.
            _invokeEvent.BeginInvoke(eventArgs, OnCompleted, null);
        }

        private void OnCompleted(IAsyncResult ar)
        {
            try
            {
                _invokeEvent.EndInvoke(ar);
            }
            catch (Exception ex) when (!ex.IsCritical())
            {
                Log.Error("LimitedConcurrencyEventQueue: failed to process handler.", ex);
            }

            // The slot is handed on to the next queued item without decrementing, so the count of
            // running calls stays at or below maxConcurrency.
            lock (_syncRoot)
            {
                if (IsDisposed)
                {
                    // After Dispose calls already running finish here and free their slot, but
                    // nothing more is started.
                    _executingMethodsCount--;
                    return;
                }

                if (_queue.Count == 0)
                {
                    _executingMethodsCount--;
                }
                else
                {
                    Execute(_queue.Dequeue());
                }
            }
        }

        #region IDisposable Members

        private static readonly ILog Log = LogManager.GetLog(typeof(LimitedConcurrencyEventQueue<T>));

        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }


        public void Dispose()
        {
            // The flag is checked outside the lock; a second caller racing in only clears an
            // already empty queue.
            if (!IsDisposed)
            {
                lock (_syncRoot)
                {
                    _queue.Clear();
                    IsDisposed = true;
                }
            }
        }

        #endregion
    }
}
