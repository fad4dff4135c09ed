/// <summary>
/// Saves an archive link index and tries to load it back.
/// </summary>
interface IIndexPersistence{
    bool TryLoadIndex (out ArchiveLink fileLinks);
    void SaveIndex (ArchiveLink fileLinks);
}
