using System;

namespace Tampering.Common
{
    /// <summary>
    /// Kinds of camera tampering, as flags: a frame's result ORs the kinds that its detectors found, and the
    /// channel settings OR the kinds that are switched on.
    /// </summary>
    [Flags]
    public enum TamperingType
    {
        None = 0,
        Defocusing = 1,
        Lightening = 2,
        CameraCovered = 4,
        CameraMoving = 8,
        ShutoffLight = 16,
        Any = Defocusing | Lightening | CameraCovered | CameraMoving | ShutoffLight
    }
}
