/*
 * Lets a FilledData slot be handed out as an IDataReference. The slot sits inside a DataReference,
 * and TryFill and GetData pass through to it. Dispose lowers the DataReference count, and at zero
 * the slot is disposed and becomes free for refilling.
 */
using System;

namespace Gardalor
{
    public class FilledDataReference<T,TInfo> : IReusable<T,TInfo>, IDataReference<T> where T: class, IFillable<TInfo>, IDisposable, new()
    {
        private readonly DataReference<FilledData<T,TInfo>> _dataReference;

        private FilledDataReference(DataReference<FilledData<T, TInfo>> dataReference)
        {
            _dataReference = dataReference;
        }

        public bool TryFill(TInfo filledData)
        {
            return _dataReference.GetData().TryFill(filledData);
        }

        public FilledDataReference()
        {
            var filledData = new FilledData<T, TInfo>();
            _dataReference = new DataReference<FilledData<T, TInfo>>(filledData);
        }

        /// <summary>
        /// The copy wraps the same inner DataReference instance, so both handles reach the same
        /// slot and the same count.
        /// </summary>
        public IDataReference<T> CreateReferencedCopy()
        {
            return new FilledDataReference<T,TInfo>(_dataReference);
        }

        public T GetData()
        {
            return _dataReference.GetData().GetData();
        }

        public void Dispose()
        {
            _dataReference.Dispose();
        }
    }
}
