using System;
using System.Threading;
using EvtaVel;

/// <summary>
/// Thread helpers of the worker's sessions.
/// </summary>
public static class GardalorCommon
{
    /// <summary>Stack size of the listener and decoder threads.</summary>
    public const int ThreadStackSize = 256 * 1024;

    /// <summary>Wakes a thread from its wait or sleep and, if it has not ended a second later, aborts it.</summary>
    public static void SleepInterruptAndAbort(Thread thread)
    {
        thread.Interrupt();
        if (!thread.Join(1000))
        {
            thread.Abort();
        }
    }

    /// <summary>Runs the action at once on the application's main thread, else hands it to that thread.</summary>
    public static void BeginInvokeIfRequired(Action action)
    {
        if (Application.Current.CheckAccess())
        {
            action();
        }
        else
        {
            Application.Current.BeginInvoke(action);
        }
    }
}
