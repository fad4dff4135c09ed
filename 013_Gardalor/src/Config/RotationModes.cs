/*
 * Rotation choices in 90 degree steps, with None as zero.
 */
namespace Gardalor.Config
{
    public enum RotationModes
    {
        None = 0,
        By90ClockwiseDegree = 1,
        By90AntiClockwiseDegree = 2,
        By180Degree = 3
    }
}
