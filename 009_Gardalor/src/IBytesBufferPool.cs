/*
 * Declares a pool for renting, returning, counting and clearing referenced byte buffers.
 */
using Gardalor;

internal interface IBytesBufferPool
{
    IReferencedBytes RentBuffer(IBytesMemoryManager memoryManager);
    void ReturnBuffer(IReferencedBytes buffer);
    int GetBufferCount();
    void ClearBuffers();
}
