/// <summary>
/// Two checks on an ArchiveRecord: whether it is occupied and whether it has a record.
/// </summary>
internal interface IOccupationChecker
{
    bool IsOccupied( ArchiveRecord clock );

    bool HasRecord( ArchiveRecord clock );
}
