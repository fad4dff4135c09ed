using System;
using System.Threading;
using FaceRecognition;

/// <summary>
/// Reads the face database into the channel's state now and then again at a fixed period, so that
/// changes made by other servers or channels reach the search.
/// </summary>
internal class CacheUpdater : IDisposable
{
    private readonly ChannelState _state;
    private readonly FaceCache _faceCache;
    private readonly ManualResetEvent _firstLoad = new ManualResetEvent(false);
    private Timer _timer;

    public CacheUpdater(ChannelState state, FaceCache faceCache)
    {
        _state = state;
        _faceCache = faceCache;
    }

    /// <param name="periodMilliseconds">Time between two reads of the database.</param>
    public void Initialize(int periodMilliseconds)
    {
        _timer = new Timer(_ => Update(), null, 0, periodMilliseconds);
    }

    /// <summary>True when the database has been read once within the time given.</summary>
    public bool WaitForInitialization(int timeoutMilliseconds)
    {
        return _firstLoad.WaitOne(timeoutMilliseconds);
    }

    public void Dispose()
    {
        _timer?.Dispose();
    }

    private void Update()
    {
        try
        {
            _state.Data = _faceCache.Load();
            _firstLoad.Set();
        }
        catch (Exception ex)
        {
            LogManager.LogException(ex, "Face database update");
        }
    }
}
