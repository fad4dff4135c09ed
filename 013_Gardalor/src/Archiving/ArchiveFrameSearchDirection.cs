/*
 * Chooses the archive frame to take: nearest, later or earlier.
 */
namespace Gardalor.Archiving
{
    public enum ArchiveFrameSearchDirection
    {
        Near = 0,
        Greater = 1,
        Less = 2
    }
}
