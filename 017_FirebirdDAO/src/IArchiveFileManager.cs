/*
 * Internal contract over the set of archive files. It adds, deletes and resizes files and steps
 * from one file to the next or previous one. It also finds the file nearest a time for a media
 * drive and reports record ranges, time intervals and drive times.
 */
using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.NewArchive;

internal interface IArchiveFileManager
{
    ArchiveFile GetFirstFile( MediaDrive medianingKey );

    /// <summary>
    /// Has the same signature as IFileListProvider.GetFilesSince, so one implementation can serve
    /// both contracts.
    /// </summary>
    List<ArchiveFile> GetFilesSince( long dataSize, List<IArchiveQuery> unusedFiles );

    void AddFile( ArchiveFile @new );

    void DeleteFile( ArchiveFile file );

    void SetFileSize( ArchiveFile file, long savedDataSize );

    //
    // Summary:
    //     Получить ближайший архивный файл
    ArchiveFile FindFileAt( MediaDrive medianingKey, DateTime time, SearchTypes searchType );

    /// <summary>
    /// GetNextFile and GetPrevFile match the GetNext and GetPrev pairs in IFileCatalog and
    /// IFileChain.
    /// </summary>
    ArchiveFile GetNextFile( ArchiveFile file );

    ArchiveFile GetPrevFile( ArchiveFile file );

    IEnumerable<ArchiveRange> GetRecordRanges();

    List<ArchiveFile> GetAllFiles();

    //
    // Summary:
    //     получить диапазон времени существования архива для определенного канала
    List<RecordFragment> GetTimeRange( MediaDrive mediaDiscriptinoKey, DateTime outData );

    //
    // Summary:
    //     возвращает интервалы записей на определенный момент времени по требуемому медиаописанию
    List<ArchiveDateTimeInterval> GetTimeIntervals( MediaDrive mediaDescription, DateTime minDateTime, DateTime maxDateTime );

    void Compact();

    void ResetDrive( MediaDrive mediaDiscriptinoKey );

    /// <summary>
    /// Takes a Guid, whereas TryGetDriveTime below takes a MediaDrive.
    /// </summary>
    bool TryGetLastTime( Guid fileId, out DateTime forStartTime );

    bool TryGetDriveTime( MediaDrive mediaDiscriptinoKey, out DateTime firstDateTime );
}
