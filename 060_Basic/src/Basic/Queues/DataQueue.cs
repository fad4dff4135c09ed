namespace Basic.Queues
{
    /// <summary>
    /// The drivers' name for the common queue (058's Gardalor.DataQueue): over MaxSize items the oldest ones are
    /// dropped (refused when the size is fixed); its wait handle is set while it holds items.
    /// </summary>
    public class DataQueue<T> : Gardalor.DataQueue<T> where T : class
    {
        /// <param name="isBlocking">Kept for the callers; the queue never blocks its writer.</param>
        public DataQueue(int maxSize, bool isSizeFixed, bool isBlocking)
            : base(maxSize, isSizeFixed)
        {
        }

        /// <summary>Most items the queue keeps; the downloader sizes it to its memory budget.</summary>
        public int MaxSize
        {
            get { return MaxItemsSize; }
            set { MaxItemsSize = value; }
        }
    }
}
