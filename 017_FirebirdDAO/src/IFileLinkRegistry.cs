/// <summary>
/// Attaches, fetches and releases FileLinks keyed by a native-sized handle.
/// </summary>
internal interface IFileLinkRegistry
{
    void Attach( nint hWnd, FileLinks fileLinks );

    FileLinks GetLinks( nint hWnd );

    void Release( nint hWnd );
}
