/*
 * Interpolates a rainbow byte linearly in arg raised to _degree rather than in arg itself, using
 * knots placed so their powers are evenly spaced.
 */
using System;

class PowerCurveMapper : IByteTransform
{
    private double[] _mapping;
    private readonly double _degree;
    public PowerCurveMapper(double degree)
    {
        _degree = degree;
    }

    public byte Transform(byte[] rainbow, double arg)
    {
        int len = rainbow.Length;
        if (len < 2)
        {
            return 0;
        }
        // The knots are built once from the first call's rainbow length and reused after that.
        if (_mapping == null)
        {
            InitMapping(len);
        }
        if (_mapping == null)
        {
            return 0;
        }
        int mappedPosition = 0;
        for (int i = 0; i < len - 1; i++)
        {
            // Finds the segment containing arg; if none does, the first segment is used.
            if (_mapping[i] <= arg && _mapping[i + 1] >= arg)
            {
                mappedPosition = i;
                break;
            }
        }
        // k and the following term form the line through both knots in the power domain, evaluated
        // at arg^_degree.
        double k = (rainbow[mappedPosition + 1] - rainbow[mappedPosition]) / (Math.Pow(_mapping[mappedPosition + 1], _degree) - Math.Pow(_mapping[mappedPosition], _degree));
        return (byte)((Math.Pow(_mapping[mappedPosition + 1], _degree) * rainbow[mappedPosition] - Math.Pow(_mapping[mappedPosition], _degree) * rainbow[mappedPosition + 1])/(Math.Pow(_mapping[mappedPosition + 1], _degree) - Math.Pow(_mapping[mappedPosition], _degree))
            + k * Math.Pow(arg, _degree));
    }

    private void InitMapping(int len)
    {
        // A zero degree leaves _mapping null, so Transform returns 0.
        if (Math.Abs(_degree - 0.0) < 0.0001)
        {
            return;
        }
        _mapping = new double[len];
        double step = 1.0/(len - 1);
        for (var i = 0; i < len; i++)
        {
            //reversed
            _mapping[i] = Math.Pow(step * i, 1/_degree);
        }
    }
}
