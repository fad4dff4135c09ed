/*
 * Defines reusable data slots. FilledData keeps one preallocated T and lets it be filled only
 * while the slot is unused. Dispose disposes the payload and marks the slot free for the next
 * TryFill. TryFill and Dispose take the same lock, so a fill and a release never overlap.
 */
using System;

namespace Gardalor
{
    public interface IReusable<out T,in TInfo> : IDisposable where T: class, IFillable<TInfo>, IDisposable, new()
    {
        /// <summary> Пытается заполнить данные, если не удается, возвращает false </summary>
        bool TryFill(TInfo filledData);

        T GetData();
    }

    public interface IFillable<in TInfo>
    {
        void Fill(TInfo filledData);
    }

    public class FilledData<T,TInfo> : IReusable<T,TInfo> where T: class, IFillable<TInfo>, IDisposable, new()
    {
        private readonly object _locker;
        private readonly T _data;
        private bool _isUsed;


        public FilledData()
        {
            _locker = new object();
            _isUsed = false;
            _data = new T();
        }

        public bool TryFill(TInfo filledData)
        {
            lock (_locker)
            {
                if (_isUsed) return false;

                _data.Fill(filledData);
                _isUsed = true;
                return true;
            }
        }

        /// <summary>
        /// Returns the payload without taking the lock or checking whether the slot is filled.
        /// </summary>
        public T GetData()
        {
            return _data;
        }

        /// <summary>
        /// The same T instance is filled again after this call, so T's Fill must work on an object
        /// that has already been disposed.
        /// </summary>
        public void Dispose()
        {
            lock (_locker)
            {
                _data.Dispose();
                _isUsed = false;
            }
        }
    }
}
