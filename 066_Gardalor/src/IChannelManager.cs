/*
 * Contract to create and register a processing channel from subscription parameters and a raw
 * frame source, then fetch or remove it by key.
 */
using Gardalor.RealTimeFrameProviding;

internal interface IChannelManager
{
    ProcessingChannel CreateAndAddChannel(SubscriptionParameters subscriptionParameters, IRawFramesProvider rawFrameReader);

    ProcessingChannel GetChannel(ChannelKey key);

    void RemoveChannel(ChannelKey key);
}
