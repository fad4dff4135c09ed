/*
 * A registry of archive indexes; retrieval returns one index and a list.
 */
using System.Collections.Generic;

internal interface IIndexRegistry
{
    void Add(ArchiveIndex index);
    bool TryGetIndex(out ArchiveIndex index, out List<ArchiveIndex> indexes);
    void Remove(ArchiveIndex index);
}
