/*
 * Hands out preallocated, reusable data slots. A fixed pool of FilledDataReference objects is
 * built once, and each request fills one of them and returns it.
 */
namespace Gardalor
{
    public class DataDistributor<T, TInfo> where T: class, IReusable<T,TInfo>, IFillable<TInfo>, new()
    {
        private readonly int _bufferLength;
        private readonly FilledDataReference<T,TInfo>[] _filledDataBuffer;

        public DataDistributor(int maxConsumers)
        {
            // Holds one slot more than maxConsumers, so a fill can still succeed while
            // maxConsumers slots are held. For example, maxConsumers 2 gives 3 slots.
            _bufferLength = maxConsumers + 1;
            _filledDataBuffer = new FilledDataReference<T, TInfo>[_bufferLength];

            for(int i = 0; i < _bufferLength; i++)
            {
                _filledDataBuffer[i] = new FilledDataReference<T,TInfo>();
            }
        }

        /// <summary>
        /// Scans from slot 0 and returns the first slot whose TryFill accepts the data, meaning a
        /// slot not currently in use. A slot becomes free again when its reference is disposed.
        /// </summary>
        public IDataReference<T> GetNewDataRef(TInfo filledData)
        {
            int i = 0;
            for(; i < _bufferLength; i++)
            {
                if (_filledDataBuffer[i].TryFill(filledData))
                    break;  
            }
            return _filledDataBuffer[i];
        }
    }
}
