/// <summary>
/// Interpolates linearly between neighbouring rainbow entries for arg from 0 to 1; fewer than two
/// entries give 0.
/// </summary>
class LinearFilter : IByteTransform
{
    public byte Transform(byte[] rainbow, double arg)
    {
        int len = rainbow.Length;
        if (len < 2)
        {
            return 0;
        }
        double step = 1.0/(len - 1);
        int x = (int)((arg - 0.0001) / step);
        return (byte)((rainbow[x] * ((x + 1) * step - arg) / step) + (rainbow[x + 1] * (arg - x * step) / step));
    }
}
