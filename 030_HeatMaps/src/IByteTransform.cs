/// <summary>
/// Maps an array of bytes and a factor to a single byte.
/// </summary>
public interface IByteTransform {
    byte Transform(byte[] values, double factor);
}
