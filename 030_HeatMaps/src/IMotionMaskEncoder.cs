/// <summary>
/// Contract for reducing a byte mask to a single byte, given a double threshold.
/// </summary>
public interface IMotionMaskEncoder
{
    byte EncodeMask(byte[] mask, double threshold);
}
