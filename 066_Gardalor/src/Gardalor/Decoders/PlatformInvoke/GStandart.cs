/*
 * Six audio codec standards numbered implicitly from 0, starting at G711A.
 */
namespace Gardalor.Decoders.PlatformInvoke
{
    public enum GStandart
    {
        G711A,
        G711U,
        G7221,
        G726,
        G729A,
        GSMAMR,
    }
}
