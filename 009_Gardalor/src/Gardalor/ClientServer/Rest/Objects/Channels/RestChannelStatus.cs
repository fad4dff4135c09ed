/*
 * Live statistics of one channel, filled field by field from the camera statistic by
 * ChannelStatusMapper and serialized as the status reply.
 */
using System;

namespace Gardalor.ClientServer.Rest.Objects.Channels
{
    [Serializable]
    internal class RestChannelStatus
    {
        public Guid Id;
        public string Name;
        public bool AltEnabled;
        public double ReceiveVideoMbps;
        public double ReceiveAltVideoMbps;
        public double WriteVideoMbps;
        public string Status;
    }
}
