/*
 * Links record ids to file ids and fetches a file's fragment from a given repository.
 */
using System;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.NewArchive;

internal interface IFragmentProvider
{
    IArchiveFragment GetFragment(IDriveFileRepository repository, long fileId);
    void AddFragment(Guid recordId, long fileId);
    void RemoveFragment(Guid recordId, long fileId);
}
