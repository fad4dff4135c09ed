/*
 * Stream states numbered from 1, so the default value 0 names no state.
 */
namespace Gardalor.RealTimeFrameProviding
{
    [System.Serializable]
    public enum StreamState
    {
        Stopped = 1,
        Active = 2,
        NoConnection = 3
    }
}
