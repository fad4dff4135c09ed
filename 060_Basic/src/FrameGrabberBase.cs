/*
 * Drives a frame source in a loop. GrabFrames repeats TryGrabFrame until the source reports end of
 * stream or an attempt sets isFinalized. Each attempt waits until the source is connected,
 * connects, starts streaming, and always closes and disconnects afterwards; the base version logs
 * any exception and lets the loop retry. CurrentRetryMs persists across attempts, doubling on each
 * failed connection check and resetting once connected.
 */
using System;
using System.Threading;

public class FrameGrabberBase : IFrameGrabber
{
    protected IFrameSource FrameSource;
    protected const int MinRetryMs = 1000;
    protected const int MaxRetryMs = 32 * 1000; //32 sec

    public void GrabFrames(IFrameSource source)
    {
        FrameSource = source;
        // A random offset from the 500 to 1000 ms range is added to ReconnectBaseMs for the timer.
        var timeOutInternal = RandomSource.NextInt(500, MinRetryMs);
        RetryTimer watch = null;
        while (!FrameSource.IsEndOfStream)
        {
            // The timer is built on the first pass and only restarted on later passes.
            if (watch == null) watch = new RetryTimer(ReconnectBaseMs + timeOutInternal);
            else watch.RetryStart();
            bool isFinalized;
            TryGrabFrame(out isFinalized);
            if (isFinalized) break;
        }
    }

    public virtual void TryGrabFrame(out bool isFinalized)
    {
        isFinalized = false;
        try
        {
            try
            {
                ConnectAndStream();
            }
            finally
            {
                ReleaseSource();
            }
        }
        catch (Exception exception)
        {
            Logger.LogException(exception, "Ошибка при подключении или получнеии кадров");
        }
    }

    protected virtual void ConnectAndStream()
    {
        WaitForDeviceTimeout();
        FrameSource.Connect();
        FrameSource.StartStreaming();
    }

    protected void WaitForDeviceTimeout()
    {
        while (!FrameSource.IsConnected())
        {
            FrameSource.Disconnect();
            FrameSource.WaitMs(CurrentRetryMs);
            // Backoff trace: 1000, 2000, 4000 and so on up to 32000, where doubling stops, with a
            // random 50 to 500 ms added to each sleep.
            Thread.Sleep(CurrentRetryMs + RandomSource.NextInt(50, 500));
            if (CurrentRetryMs < MaxRetryMs) CurrentRetryMs *= 2;
        }
        CurrentRetryMs = MinRetryMs;
    }

    protected virtual void ReleaseSource()
    {
        FrameSource.Close();
        FrameSource.Disconnect();
    }

    protected int CurrentRetryMs = MinRetryMs;
    protected int ReconnectBaseMs = 15000;
}
