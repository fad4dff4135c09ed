/*
 * Maps arg onto a log scale, then interpolates linearly between neighbouring rainbow entries.
 */
using System;

public class LogCurveMapper : IByteTransform
{
    private const double LogScale = 1000.0d; 

    public byte Transform(byte[] rainbow, double arg)
    {
        // Scaling by 1000 and clamping at 1 gives log_value 0 for arg up to 0.001 and 1 at arg 1;
        // arg 0.1 gives 2/3.
        double tmpArg = arg*LogScale;
        if (tmpArg < 1.0)
        {
            tmpArg = 1;
        }
        double log_value = Math.Log10(tmpArg)/Math.Log10(LogScale);
        int len = rainbow.Length;
        if (len < 2)
        {
            return 0;
        }
        double step = 1.0/(len - 1);
        int x = (int)((log_value - 0.0001) / step);
        return (byte)((rainbow[x] * ((x + 1) * step - log_value) / step) + (rainbow[x + 1] * (log_value - x * step) / step));
    }
}
