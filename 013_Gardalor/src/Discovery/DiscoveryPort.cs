/*
 * Holds a port number together with its default; both are set only in the constructor.
 */
namespace Gardalor.Discovery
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
