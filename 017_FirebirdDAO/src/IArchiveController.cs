/*
 * Public contract for managing archive drives. It covers running state, usage per drive, retention
 * in days, creating a drive, removing data before a time, and looking up drive parts, configs and
 * last times.
 */
using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.NewArchive;

public interface IArchiveController
{
    bool IsRunning();

    bool TryGetUsage( Guid driveId, out long driveSize );

    void SetRetention( double deepnessInDays );

    void Start();

    //
    // Summary:
    //     добавить новый диск в базу данных как реальный
    Guid CreateArchive( DateTime systemNow, bool useCriticalAlocation, ArchiveTypes defaultArchiveType );

    void RemoveBefore( DateTime minimalStartDateTime );

    bool TryGetLastTime( Guid guid, out DateTime driveMinArchiveTime );

    List<ArchiveLogicDrivePart> GetArchiveLogicDriveParts();

    /// <summary>
    /// Filters the drive parts by archive type; the overload above takes no filter.
    /// </summary>
    List<ArchiveLogicDrivePart> GetArchiveLogicDriveParts( ArchiveTypes type );

    ArchiveLogicDriveConfig GetConfig( Guid key );

    DateTime? GetLastFileTime( Guid archiveLogicDriveKey );
}
