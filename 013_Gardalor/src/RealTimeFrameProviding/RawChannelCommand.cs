/*
 * Empty base type for commands sent to a channel; subclasses carry the data.
 */
namespace Gardalor.RealTimeFrameProviding
{
    public class RawChannelCommand
    {
    }
}
