/*
 * Pairs a channel's description with its host security object's description.
 */
namespace Gardalor.Analysis
{
    public interface IChannelSettings
    {
        IChannelDescription ChannelSettings { get; }
        ISecObjectDescription HostSettings { get; }
    }
}
