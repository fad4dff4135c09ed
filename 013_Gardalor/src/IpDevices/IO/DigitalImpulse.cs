/*
 * A plain, mutable pair of an impulse level and a duration; no units are fixed here.
 */
namespace Gardalor.IpDevices.IO
{
    public class DigitalImpulse
    {
        public int Level;
        public int Duration;
    }
}
