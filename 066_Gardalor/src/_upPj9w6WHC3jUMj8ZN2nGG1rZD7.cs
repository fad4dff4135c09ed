/// <summary>
/// Handler that receives a channel stream type and a subscriber Guid.
/// </summary>
public delegate void ChannelSubscriberEventHandler(Gardalor.IpDevices.ChannelStreamTypes channelStreamType, System.Guid subscriberId);
