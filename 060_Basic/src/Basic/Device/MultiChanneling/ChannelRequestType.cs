/*
 * Internal request kinds for a channel: connect or disconnect.
 */
namespace Basic.Device.MultiChanneling
{
    internal enum ChannelRequestType
    {
        Connect,
        Disconnect
    }
}
