using System.Collections.Generic;

/// <summary>
/// Source of files to write into, sized by the amount of data to store.
/// </summary>
internal interface IFileListProvider
{
    void AddFile( ArchiveFile file );

    //
    // Parameters:
    //   unusedFiles:
    //     список файлов, которые не были использованы. Их нужно вернуть в пул свободных
    //     файлов
    List<ArchiveFile> GetFilesSince( long dataSize, List<IArchiveQuery> unusedFiles );
}
