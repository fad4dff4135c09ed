/*
 * Port location kind; ExternalNetworkPortDescriptor uses Remote when none is given.
 */
namespace Gardalor.RealTimeFrameProviding
{
    public enum NetworkPortType
    {
        Local,
        Remote
    }
}
