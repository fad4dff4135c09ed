/*
 * Contracts for passing frames through named shared memory. A factory opens readers or writers by
 * name, mode, capacity and timeout. Writers copy byte ranges in and can open a buffer over a
 * range. Readers return frame buffers either with a timeout and cancellation token, or through a
 * Try call.
 */
using System;
using System.Threading;

using Gardalor;
using Gardalor.Decoders.DecodingServer.Common.SharedMemory;

internal interface ISharedMemoryFactory
{
    IFrameReader OpenSharedMemoryReader(string name, SharedMemoryFileMode mode, int capacity, int timeout);

    ISharedMemoryWriter OpenSharedMemoryWriter(string name, SharedMemoryFileMode mode, int capacity, int timeout);
}

internal interface ISharedMemoryWriter : IDisposable
{
    void WriteBuffer(byte[] buffer, int offset, int count, int timeout, CancellationToken cancellationToken);

    IFrameBuffer OpenReader(int offset, int length, CancellationToken cancellationToken);
}

internal interface IFrameReader : IDisposable
{
    IFrameBuffer ReadFrame(int timeout, CancellationToken cancellationToken);

    bool TryReadFrame(out IFrameBuffer frame);
}

internal interface IFrameBuffer : IDisposable, IReferencedData
{
    FrameData GetData();

    IFrameBuffer Slice(int offset);
}
