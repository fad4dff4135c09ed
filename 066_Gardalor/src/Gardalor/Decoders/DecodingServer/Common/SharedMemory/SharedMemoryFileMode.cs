/*
 * Two shared memory open modes; Create is 0 and therefore the default value.
 */
namespace Gardalor.Decoders.DecodingServer.Common.SharedMemory
{
    internal enum SharedMemoryFileMode
    {
        Create,
        OpenExisting,
    }
}
