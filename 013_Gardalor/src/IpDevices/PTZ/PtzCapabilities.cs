/*
 * Flags for the camera movement, zoom, focus, iris, light and wiper or washer features. Every bool
 * starts false, so a supported feature must be switched on. Step-move directions start at the enum
 * default, while continuous-move directions start as PanTiltDirection.Any.
 */
using System;

namespace Gardalor.IpDevices.PTZ
{
    [Serializable]
    public class PtzCapabilities
    {
        public PanTiltDirection SupportedStepMoveDirections;
        public PanTiltDirection SupportedContiniousMoveDirections = PanTiltDirection.Any;
        public bool HomePositionSupports;
        public bool MoveToSupports;
        public bool AreaZoomSupports;
        public bool ZoomSupports;
        public bool ContiniousZoomSupports;
        public bool AbsoluteZoomSupports;
        public bool MaxMinZoomSupports;
        public bool AutoFocusSupports;
        public bool ManualFocusSupports;
        public bool ContiniousFocusSupports;
        public bool AutoIrisSupports;
        public bool ManualIrisSupports;
        public bool InfraredLightSupports;
        public bool WipersControlSupports;
        public bool WasherControlSupports;
    }
}
