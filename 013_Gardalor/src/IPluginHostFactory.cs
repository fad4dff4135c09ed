/*
 * Creates memory, file transaction, TCP and config services; the default byte pool of 16777216
 * bytes (16 MiB) holds 32 buffers of the 524288 byte (512 KiB) maximum size.
 */
using Gardalor.RealTimeFrameProviding;
using Gardalor.Frozen.ConfigStorage;

namespace Gardalor
{
    public interface IPluginHostFactory
    {
        IBytesMemoryManager CreateBytesMemoryManager(long maxBufferPoolSize = 16777216L, int maxBufferSize = 524288);
        IFileTransactionManager CreateFileTransactionManager();
        ITcpClientFactory CreateTcpClientFactory(ConnectionParameters conParams);

        IPluginConfigDataService CreatePluginConfigDataService();
    }
}
