using System;
using System.IO;

/// <summary>
/// Builds the paths of the archive's database files: one file per archive folder and extension,
/// in the drive's archive base directory.
/// </summary>
public class ArchivePathBuilder
{
    public static string GenerateDatabaseArchiveFileName(string archiveBaseDirectory, Guid archiveFolder, string extension)
    {
        return Path.Combine(archiveBaseDirectory, archiveFolder.ToString() + "." + extension);
    }
}
