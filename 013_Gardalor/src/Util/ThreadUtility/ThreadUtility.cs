using System.Threading;

namespace Gardalor.Util.ThreadUtility
{
    public static class ThreadUtility
    {
        /// <summary>The calling thread does background work from now on: it runs only when others leave it room.</summary>
        public static void EnterBackgroundProcessingMode()
        {
            Thread.CurrentThread.Priority = ThreadPriority.Lowest;
        }
    }
}
