/*
 * Holds a port's current value and its default, both read-only. The constructor takes the value
 * first and the default second.
 */
namespace Gardalor.IpDevices.Discovery
{
    public class DiscoveryPort
    {
        public int DefaultValue { get; private set; }

        public int Value { get; private set; }

        public DiscoveryPort(int value, int defaultValue)
        {         
            DefaultValue = defaultValue;
            Value = value;
        }
    }
}
