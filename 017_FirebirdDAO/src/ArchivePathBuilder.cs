using System;
using System.IO;

/// <summary>
/// Builds the paths of the archive's database files: the archive's database file of each extension
/// ("Archive.fdb"), in the base directory of the drive that holds the archive folder.
/// </summary>
public class ArchivePathBuilder
{
    public static string GenerateDatabaseArchiveFileName(string archiveBaseDirectory, Guid archiveFolder, string extension)
    {
        return Path.Combine(archiveBaseDirectory, "Archive." + extension);
    }
}
