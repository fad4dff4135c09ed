using System;

/// <summary>
/// Frees space by quota or by age.
/// </summary>
internal interface IArchiveCleaner
{
    //
    // Summary:
    //     можно ли освобождать место
    bool CanFreeSpace();

    //
    // Summary:
    //     освободить место на диске
    //
    // Parameters:
    //   driveId:
    //     айдишник диска
    //
    //   deletedBytes:
    //     количество удаленных байт
    bool TryFreeSpace( Guid driveId, out long deletedBytes );

    //
    // Summary:
    //     удаляет все файлы старше определённой глубины архива
    //
    // Parameters:
    //   maxDeepnessInDays:
    //     глубина архива
    void DeleteFilesByMaxDeepness( double maxDeepnessInDays );

    /// <summary>
    /// Returns false when the drive has no archive.
    /// </summary>
    bool TryGetMinArchiveTime( Guid driveId, out DateTime result );
}
