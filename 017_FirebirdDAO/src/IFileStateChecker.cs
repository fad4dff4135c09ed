/// <summary>
/// Tells whether a storage unit is open or already archived.
/// </summary>
internal interface IFileStateChecker
{
    bool IsFileOpen(StorageUnit unit);
    bool IsFileArchived(StorageUnit unit);
}
