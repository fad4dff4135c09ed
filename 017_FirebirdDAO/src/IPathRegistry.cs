/// <summary>
/// Tracks temporary files so every added path is matched by a RemovePath call.
/// </summary>
internal interface IPathRegistry
{
    //
    // Summary:
    //     сообщает, что временной файл создан
    void AddPath( string tmpFile );

    //
    // Summary:
    //     сообщает, что временный файл удалён
    void RemovePath( string tmpFile );
}
