/*
 * Shares one disposable object through a reference count. The first DataReference starts a shared
 * count at 1. Each CreateReferencedCopy adds one and returns a new handle on the same container,
 * and each Dispose subtracts one. When the count reaches zero the wrapped object is disposed, so
 * every handle, including the first, must be disposed exactly once.
 */
using System;
using System.Threading;

namespace Gardalor
{
    public interface IDataReference<out T> : IDisposable
    {
        IDataReference<T> CreateReferencedCopy();
        T GetData();
    }

    /// <summary>
    /// Обертка для данных.
    /// </summary>
    public class DataReference<T> : IDataReference<T> where T : class, IDisposable
    {
        private readonly T _data;

        public DataReference(T data)
        {
            _container = new ReferencedDataContainer(data);
            _data = data;
        }

        private DataReference(T data, ReferencedDataContainer container)
        {
            _container = container;
            _data = data;
        }

        public T GetData()
        {
            return _data;
        }

        public IDataReference<T> CreateReferencedCopy()
        {
            _container.AddReference();

            var refCopy = new DataReference<T>(_data, _container);
            return refCopy;
        }

        public void Dispose()
        {
            _container.DelReference();
        }

        private readonly ReferencedDataContainer _container;

        #region ReferencedDataContainer

        /// <summary>
        /// Holds the count shared by all handles of one payload, changed through Interlocked so
        /// that handles can be copied and disposed on different threads. Example: the original plus
        /// two copies gives a count of 3, and three Dispose calls take it to 2, 1 and 0, with the
        /// payload disposed on the last call.
        /// </summary>
        private class ReferencedDataContainer
        {
            public ReferencedDataContainer(T data)
            {
                _totalRefCount = 1;
                _data = data;
            }

            #region AddReference & DelReference

            internal void AddReference()
            {
                Interlocked.Increment(ref _totalRefCount);
            }

            internal void DelReference()
            {
                int delRefResult = Interlocked.Decrement(ref _totalRefCount);

                if (delRefResult == 0)
                {
                    DisposeData();
                }
            }

            /// <summary>
            /// Disposal runs under a lock taken on the payload object itself.
            /// </summary>
            private void DisposeData()
            {
                lock (_data)
                {
                    if (_data != null)
                    {
                        _data.Dispose();
                    }
                }
            }

            #endregion

            private int _totalRefCount;
            private readonly T _data;
        }

        #endregion
    }
}
