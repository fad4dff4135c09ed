/*
 * Declares creation of replication archive sources, either for a given licServer value or by
 * default.
 */
using Gardalor;

public interface IReplicationArchiveFactory : IService
{
    IArchiveReplicationSource CreateArchive(int licServer);
    IArchiveReplicationSource CreateDefaultArchive();
}
