/// <summary>
/// Folder name constants for database backups and for deleted backups.
/// </summary>
internal static class BackupConstants
{
    public const string BackupFolderName = "DatabaseBackup";

    public const string DeletedBackupFolderName = "DatabaseBackup_Delete";
}
