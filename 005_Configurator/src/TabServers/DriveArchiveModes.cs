/*
 * Seven drive usage modes; NotUsed is first, so it is the default.
 */
namespace Configurator.TabServers
{
    public enum DriveArchiveModes
    {
        NotUsed,
        ArchiveAndDb,
        ArchiveOnly,
        Emergency,
        EmergencyAndDb,
        DbOnly,
        Duplicate
    }
}
