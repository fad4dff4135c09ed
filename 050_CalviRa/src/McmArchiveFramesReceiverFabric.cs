using Gardalor.Archiving;

namespace CalviRa
{
    /// <summary>The readers of the archive of the opened .mcm files (McmArchiveFramesReceiver).</summary>
    public interface McmArchiveFramesReceiverFabric : IArchiveFramesReceiverFabric
    {
    }
}
