/*
 * Registers media locations by volume key and finds them by description or key. It also lists
 * media links and holds an archive state.
 */
using System.Collections.Generic;

internal interface IMediaLookup
{
    void Register(ArchiveVolumeKey key, MediaLocation location);
    bool TryFind(MediaDescription mediaDescription, out MediaLocation location);
    bool TryFindByReader(ArchiveVolumeKey key, out MediaLocation location);
    List<MediaLink> GetEntries(MediaDescription mediaDescription);
    ArchiveState GetState();
    void SetState(ArchiveState state);
}
