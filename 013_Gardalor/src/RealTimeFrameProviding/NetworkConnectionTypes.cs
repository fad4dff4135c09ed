/*
 * Transport choices for device connections, numbered from 1. Every member has a Description text
 * that can be read for display.
 */
using System.ComponentModel;

namespace Gardalor.RealTimeFrameProviding
{
    public enum NetworkConnectionTypes
    {
        [Description("HTTP")]
        HTTP = 1,
        [Description("TCP")]
        TCP,
        [Description("UDP")]
        UDP,
        [Description("RTP over HTTP")]
        RTPoverHTTP,
        [Description("RTP over TCP")]
        RTPoverTCP,
        [Description("RTP over UDP")]
        RTPoverUDP
    }
}
