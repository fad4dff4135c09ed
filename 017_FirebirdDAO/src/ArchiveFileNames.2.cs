/// <summary>
/// File extensions, without leading dots, for archive header, header copy, database, journal and
/// replication files.
/// </summary>
internal static class ArchiveFileNames
{
    internal const string HeaderExtension = "hdr";
    internal const string HeaderCopyExtension = "copy.hdr";
    internal const string DatabaseExtension = "db3";
    internal const string JournalExtension = "db3-journal";
    internal const string ReplicationExtension = "replication";
}
