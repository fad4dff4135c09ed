using System;

namespace Gardalor.GUI.PlansViewer
{
    /// <summary>The editable field of view of one channel's camera on a plan.</summary>
    public class CameraFieldOfViewControl : EditableQuadrangle
    {
        public Guid ChannelId { get; set; }
    }
}
