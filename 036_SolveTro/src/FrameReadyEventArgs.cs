using System;

namespace SolveTro
{
    /// <summary>
    /// Carries the received part as Data; that member stands in FrameReceiver.cs.
    /// </summary>
    public delegate void FrameReadyEventHandler(object source, FrameReadyEventArgs arg);

    public partial class FrameReadyEventArgs : EventArgs
    {
    }
}
