/// <summary>
/// Fixed names of the database files and folder. The journal name contains spaces.
/// </summary>
internal static class DatabaseFileNames
{
	internal const string HeaderFileName = "hdr";

	internal const string HeaderCopyFileName = "copy.hdr";

	internal const string DatabaseFileName = "db3";

	internal const string JournalFileName = "db3 - journal";

	internal const string ReplicationFolderName = "replication";
}
