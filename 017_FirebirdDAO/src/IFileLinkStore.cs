/// <summary>
/// Stores archive links, removes links older than a time, and reads or writes all links as raw
/// bytes.
/// </summary>
interface IFileLinkStore{
    void RemoveOlderThan (System.DateTime time);
    System.Collections.Generic.List<ArchiveLink> GetLinks ();
    void AddLink (ArchiveLink fileLinks);
    byte[] GetRawBytes ();
    void SetRawBytes (byte[] bytes);
}
