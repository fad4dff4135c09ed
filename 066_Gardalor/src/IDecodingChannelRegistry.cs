/// <summary>
/// Registry that creates channels from subscription parameters and a raw frame provider, then looks
/// them up or removes them by key.
/// </summary>
interface IDecodingChannelRegistry
{
    IDecodingChannel CreateAndAddChannel(SubscriptionParameters subscriptionParameters, Gardalor.RealTimeFrameProviding.IRawFramesProvider rawFrameReader);

    IDecodingChannel GetChannel(ChannelKey key);

    void RemoveChannel(ChannelKey key);
}
