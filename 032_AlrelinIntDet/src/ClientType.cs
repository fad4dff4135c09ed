/*
 * Enumerates two client kinds, each pinned to an explicit integer value.
 */
namespace Alrelin.IntDet
{
    public enum ClientType
    {
        TrackerClient = 0,
        PeopleCounerClient = 1,
    }
}
