using System;

/// <summary>
/// Storage of a single drive, identified by DriveId.
/// </summary>
internal interface IArchiveStorage
{
    //
    // Summary:
    //     индентификатор текущего диска
    Guid DriveId { get; }

    IArchiveFileManager FileManager { get; }

    //
    // Summary:
    //     создает объект FileReader'a в файле
    IArchiveReader CreateFileReader( ArchiveFile file );

    void Execute( IStatusPrinter printer );

    /// <summary>
    /// driveIndex selects one part of the drive with the given id.
    /// </summary>
    bool IsDriveLocked( Guid driveId, int driveIndex );

    /// <summary>
    /// Load the archive before reading status or creating readers.
    /// </summary>
    void LoadAchive();

    void Initialize();

    void UpdateDescriptionsFiles();

    ArchiveStatus GetStatus();
}
