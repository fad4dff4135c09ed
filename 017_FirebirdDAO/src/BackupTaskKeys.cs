/// <summary>
/// Two string keys that name the database backup task and its delete task.
/// </summary>
internal static class BackupTaskKeys
{
    public const string BackupTaskName = "DatabaseBackup";

    public const string BackupDeleteTaskName = "DatabaseBackup_Delete";
}
