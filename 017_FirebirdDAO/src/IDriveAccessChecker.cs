/// <summary>
/// Answers whether an archive data file can be read or written.
/// </summary>
internal interface IDriveAccessChecker
    {
        bool CanRead(ArchiveDataFile p0);
        bool CanWrite(ArchiveDataFile p0);
    }
