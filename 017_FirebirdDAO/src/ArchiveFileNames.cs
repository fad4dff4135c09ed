/// <summary>
/// String constants that name archive files: a header, its backup copy, a database extension, a
/// journal and a replication file.
/// </summary>
internal static class ArchiveFileNames
{
    internal const string HeaderFileName = "hdr";

    internal const string BackupHeaderFileName = "copy.hdr";

    internal const string DatabaseExtension = "db3";

    internal const string JournalName = "db3-journal";

    internal const string ReplicationFileName = "replication";
}
