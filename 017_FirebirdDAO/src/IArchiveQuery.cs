/*
 * Internal read contract for archive content, addressed by ArchiveMark, ArchiveCursor or
 * ArchiveRecord. It gives timestamps, readable streams, seekable streams, presence checks and the
 * total size. Guid enumeration goes one level at a time: ids, then archive types for an id, then
 * locations for an id and type, then ids at a location. GetIdsFrom continues from a given id.
 */
using System;
using System.Collections.Generic;
using Gardalor.NewArchive;

internal interface IArchiveQuery
{
    //
    // Summary:
    //     получить время первого кадра файла
    DateTime GetTimestamp( ArchiveMark id );

    //
    // Summary:
    //     загрузить информацию о файле
    IReadableStream GetValue( ArchiveMark indexId );

    IReadableStream GetValue( ArchiveCursor cursor );

    /// <summary>
    /// This SeekRecord overload is the one that takes a tryCashed flag; the other two take a cursor
    /// or a record plus a long offset.
    /// </summary>
    IArchiveStream SeekRecord( ArchiveMark index, long offset, bool tryCashed );

    IArchiveStream SeekRecord( ArchiveCursor frameInfo, long nOR );

    IArchiveStream SeekRecord( ArchiveRecord file, long offset );

    //
    // Summary:
    //     возвращает флаг инициализации данных
    bool TryCheckFlag( ArchiveMark id, out bool firstFrameInitialized );

    //
    // Summary:
    //     проверяет наличие данных
    bool HasCursor( ArchiveCursor frameInfo );

    bool HasRecord( ArchiveRecord file );

    bool TryGetSize( out long size );

    bool IsDriveOwner( MediaDrive drive, Guid driveId );

    IEnumerable<Guid> GetIds();

    IEnumerable<ArchiveTypes> GetArchiveTypes( Guid archiveId );

    IEnumerable<ArchiveLocation> EnumerateArchiveIndexes( Guid archiveId, ArchiveTypes archiveType );

    IEnumerable<Guid> GetIdsAt( Guid arhiveKey, ArchiveTypes archiveType, ArchiveLocation idx );

    IEnumerable<Guid> GetIdsFrom( Guid arhiveKey, ArchiveTypes archiveType, ArchiveLocation idx, Guid fromId );

    IEnumerable<Guid> GetAllIds();

    IEnumerable<Guid> GetChildIds( Guid drive );
}
