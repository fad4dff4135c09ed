/*
 * Declares three ways to create a message channel from a buffer pool and memory manager: plain,
 * with a tag, or with a name.
 */
using Gardalor;

internal interface IMessageCodec
{
    IMessageChannel Encode(IBytesBufferPool bufferPool, IBytesMemoryManager memoryManager);
    IMessageChannel EncodeWithTag(IBytesBufferPool bufferPool, IBytesMemoryManager memoryManager, string tag);
    IMessageChannel EncodeWithName(IBytesBufferPool bufferPool, IBytesMemoryManager memoryManager, string name);
}
