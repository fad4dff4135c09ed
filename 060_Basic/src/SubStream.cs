using System;
using System.Threading;
using Gardalor.Frames;

/// <summary>
/// A stream of a device (live video, sound, archive, I/O …) as a driver reads it. The driver's subclass is the
/// frame source (the protected members, as IFrameSource names them) and, where the device has them, the factory
/// of its PTZ or output controllers (IPtzControllerFactory, IDigitalOutputsControllerFactory), which the
/// camera service's controller wrappers take from it once it is connected. Started, the stream runs its grabber
/// on a thread of its own: the grabber connects (waiting longer after each failure), streams, releases the
/// source and begins again until the source ends or the stream is stopped. The driver hands each frame it reads
/// to OnFrame.
/// </summary>
public abstract class SubStream : IFrameSource
{
    private const int StopTimeoutMs = 15000;
    private readonly IFrameGrabber _grabber;
    private Thread _thread;
    private volatile bool _isStopping;

    protected SubStream(IFrameGrabber grabber)
    {
        _grabber = grabber;
    }

    /// <summary>Started and not stopped.</summary>
    public bool IsActive
    {
        get { return _thread != null; }
    }

    /// <summary>Streaming from the device now.</summary>
    public bool IsConnected { get; private set; }

    public event EventHandler StreamConnected;

    public event EventHandler StreamStopedOrDisconnected;

    internal event Action<RawFrame> FrameReceived;

    public void Start()
    {
        if (_thread != null)
            return;
        _isStopping = false;
        _thread = ThreadFactory.CreateThread(GetType().Name, Grab);
        _thread.Start();
    }

    /// <summary>Ends the stream: closes the source (which ends its streaming) and waits for the grabber's thread.</summary>
    public void Stop()
    {
        var thread = _thread;
        if (thread == null)
            return;
        _isStopping = true;
        try
        {
            Close();
        }
        catch (Exception e)
        {
            Logger.LogException(e, "Closing the stream " + GetType().Name);
        }
        thread.Interrupt();
        if (!thread.Join(StopTimeoutMs))
            thread.Abort();
        _thread = null;
    }

    protected void OnFrame(RawFrame frame)
    {
        var handler = FrameReceived;
        if (handler != null)
            handler(frame);
    }

    private void Grab()
    {
        try
        {
            _grabber.GrabFrames(this);
        }
        catch (Exception e)
        {
            if (!_isStopping)
                Logger.LogException(e, "Stream " + GetType().Name + " ended");
        }
    }

    #region The driver's frame source

    protected abstract bool IsEndOfStream { get; }

    /// <summary>Whether the device can be reached now (IFrameSource.IsConnected).</summary>
    protected abstract bool IsDeviceConnected();

    protected abstract void Connect();

    /// <summary>Reads the stream until it ends or breaks, handing each frame to OnFrame.</summary>
    protected abstract void StartStreaming();

    protected abstract void WaitMs(int milliseconds);

    protected abstract void SendFinAck();

    protected abstract void Close();

    protected abstract void Disconnect();

    #endregion

    #region IFrameSource

    bool IFrameSource.IsEndOfStream
    {
        get { return _isStopping || IsEndOfStream; }
    }

    bool IFrameSource.IsConnected()
    {
        return IsDeviceConnected();
    }

    void IFrameSource.Connect()
    {
        Connect();
    }

    void IFrameSource.StartStreaming()
    {
        IsConnected = true;
        var handler = StreamConnected;
        if (handler != null)
            handler(this, EventArgs.Empty);
        StartStreaming();
    }

    void IFrameSource.WaitMs(int milliseconds)
    {
        WaitMs(milliseconds);
    }

    void IFrameSource.SendFinAck()
    {
        SendFinAck();
    }

    void IFrameSource.Close()
    {
        Close();
    }

    void IFrameSource.Disconnect()
    {
        Disconnect();
        if (!IsConnected)
            return;
        IsConnected = false;
        var handler = StreamStopedOrDisconnected;
        if (handler != null)
            handler(this, EventArgs.Empty);
    }

    #endregion
}
