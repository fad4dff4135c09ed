/*
 * An immutable digital port with an index and a value. Two ports are equal exactly when both the
 * index and the value match.
 */
namespace Gardalor.IpDevices.IO
{
    public class DigitalPort
    {
        public readonly int Value;
        public readonly int Index;

        public DigitalPort(int index, int value)
        {
            Value = value;
            Index = index;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            var port = obj as DigitalPort;
            if (port == null)
                return false;

            return (Index == port.Index && Value == port.Value);
        }

        public override int GetHashCode()
        {
            // Example: index 2 and value 1 give 512 ^ 1 = 513. Equal ports always hash alike, but
            // different pairs can collide.
            return (Index << 8) ^ Value;
        }
    }
}
