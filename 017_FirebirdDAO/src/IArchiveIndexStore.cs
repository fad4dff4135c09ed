/*
 * Saves, loads and removes ArchiveIndex records; loading yields one index and a list.
 */
using System.Collections.Generic;

internal interface IArchiveIndexStore
{
    void SaveIndex( ArchiveIndex index );

    //
    // Summary:
    //     получить файл архива данных
    bool TryLoadIndex( out ArchiveIndex index, out List<ArchiveIndex> indexes );

    void RemoveIndex( ArchiveIndex index );
}
