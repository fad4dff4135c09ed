/*
 * Channel state, where Disabled is 0 and the default.
 */
using System.Runtime.CompilerServices;

namespace Basic.Device.MultiChanneling
{
    public enum ChannelState
    {
        Disabled,
        Enabled
    }
}
