/// <summary>
/// Holds fixed names for the header, backup header, database and journal files, and for the
/// replication folder.
/// </summary>
static class DatabaseFileNames
{
    internal const string HeaderFileName = "hdr";
    internal const string BackupHeaderFileName = "copy.hdr";
    internal const string DatabaseFileName = "db3";
    internal const string JournalFileName = "db3-journal";
    internal const string ReplicationFolderName = "replication";
}
