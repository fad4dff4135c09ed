/// <summary>
/// Shared string constants naming the database-related files: header, header copy, db3, its
/// journal, and replication.
/// </summary>
internal static class DatabaseFileNames
{
    internal const string HeaderFile = "hdr";
    internal const string HeaderCopyFile = "copy.hdr";
    internal const string Db3File = "db3";
    internal const string Db3JournalFile = "db3-journal";
    internal const string ReplicationFile = "replication";
}
