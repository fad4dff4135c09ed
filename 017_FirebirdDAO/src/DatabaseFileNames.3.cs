/// <summary>
/// Fixed names of the database files and folder.
/// </summary>
internal static class DatabaseFileNames
{
	internal const string HeaderFileName = "hdr";

	internal const string HeaderCopyFileName = "copy.hdr";

	internal const string DatabaseFileName = "db3";

	internal const string JournalFileName = "db3-journal";

	internal const string ReplicationFolderName = "replication";
}
