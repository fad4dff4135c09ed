/// <summary>
/// Public contract describing one database file. Its Try methods lock, unlock, back up, restore and
/// fixate the file, each taking an optional timeout in milliseconds that defaults to zero and
/// returning success. The other members report the file's path, names, block count, version, write
/// time, length, extension, offset and attributes.
/// </summary>
public interface IDbFileInfo{
    bool IsOpen ();
    bool TryLock (int timeoutMs = 0);
    bool TryUnlock (int timeoutMs = 0);
    bool TryBackup (int timeoutMs = 0);
    bool TryRestore (int timeoutMs = 0);
    bool TryFixate (int timeoutMs = 0);
    string GetPath ();
    System.Collections.Generic.List<string> GetFileNames ();
    int GetBlockCount ();
    int GetVersion ();
    System.DateTime GetLastWriteTime ();
    long GetLength ();
    string GetExtension ();
    long GetOffset ();
    bool IsReadOnly ();
    bool IsHidden ();
}
