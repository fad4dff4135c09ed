using System.Windows;

namespace Gardalor.IpDevices.Events
{
    /// <summary>
    /// Это событие возникает, когда устройство засекло движение (в частности, motion detected в Axis)
    /// Additionaly contains the zone number and the rectangles of the moving objects.
    /// </summary>
    public class MotionDetectedDeviceEvent : IpDeviceEvent
    {
        /// <summary>
        /// Stays 0 when the constructor without a zone is used.
        /// </summary>
        public int ZoneNumber { get; protected set; }
        
        public Rect[] MotionObjectsRects { get; protected set; }
        
        /// <summary>
        /// Leaves ZoneNumber at 0. The array is stored by reference.
        /// </summary>
        public MotionDetectedDeviceEvent(Rect[] motionObjectsRects)
        {
            MotionObjectsRects = motionObjectsRects;
        }
        
        public MotionDetectedDeviceEvent(int zoneNumber, Rect[] motionObjectsRects)
        {
            ZoneNumber = zoneNumber;
            MotionObjectsRects = motionObjectsRects;
        }
    }
}
