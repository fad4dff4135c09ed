/// <summary>
/// Gets, sets and removes file links keyed by a native integer buffer value.
/// </summary>
interface IFileLinksCache{
    void SetFileLinks (nint buffer, FileLinks fh);
    FileLinks GetFileLinks (nint buffer);
    void RemoveFileLinks (nint buffer);
}
