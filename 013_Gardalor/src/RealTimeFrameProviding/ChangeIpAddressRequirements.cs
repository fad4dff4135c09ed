/*
 * Flags enum whose values combine bitwise, with None as zero meaning no requirement.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    [Flags]
    public enum ChangeIpAddressRequirements
    {
        None = 0,
        LinkLocalAddress = 1
    }
}
