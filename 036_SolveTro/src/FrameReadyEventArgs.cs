using System;

namespace SolveTro
{
    /// <summary>
    /// Carries no data. Handlers must fetch the frame some other way.
    /// </summary>
    public delegate void FrameReadyEventHandler(object source, FrameReadyEventArgs arg);

    public class FrameReadyEventArgs : EventArgs
    {
    }
}
