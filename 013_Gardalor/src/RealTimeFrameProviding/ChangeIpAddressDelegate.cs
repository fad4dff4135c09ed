/*
 * Callback receiving a connection's parameters and the requested IP change details.
 */
namespace Gardalor.RealTimeFrameProviding
{
    public delegate void ChangeIpAddressDelegate(ConnectionParameters connectionParameters, IpChangeRequiredInfo ipChangeRequiredInfo);
}
