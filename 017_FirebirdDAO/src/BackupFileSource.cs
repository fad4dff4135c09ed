using System.Collections.Generic;

/// <summary>
/// The kinds of database files that the backup manager and the restorer look after, one per file
/// extension.
/// </summary>
internal class BackupFileSource
{
    private readonly List<BackupFileType> _types;

    public BackupFileSource(params BackupFileType[] types)
    {
        _types = new List<BackupFileType>(types);
    }

    public IEnumerable<BackupFileType> GetBackupFileTypes()
    {
        return _types;
    }
}

/// <summary>
/// One kind of database file, by its extension (without the dot).
/// </summary>
internal class BackupFileType
{
    public BackupFileType(string extension)
    {
        Extension = extension;
    }

    public string Extension { get; }
}
