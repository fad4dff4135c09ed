/*
 * Contracts for real-time frame delivery. They cover subscription state, filters that accept
 * mapped frames, a mapper from frame tokens to mapped frames, and queues that enqueue frame
 * references, count pending ones and look frames up by key. The internal writer repeats the queue
 * members and is also an IQueueWriter of FrameRef.
 */
using System;

using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Ion.Collections;

public interface ISubscriptionInfo
{
    Guid SubscriberId { get; }

    bool IsActive { get; }
    ChannelMode Mode { get; }

    double Duration { get; }

    bool IsCompleted();
}

public interface IFrameFilter
{
    bool Accepts(MappedFrame frame);

    bool IsActive();

    bool IsReady();

    bool IsClosed();
}

public interface IFrameMapper
{
    MappedFrame MapFrame(FrameToken token);
}

public interface IFrameQueue
{
    /// <summary>
    /// IFrameQueue declares Dispose but does not inherit IDisposable, so a using statement cannot
    /// take it directly.
    /// </summary>
    void Dispose();

    void EnqueueFrame(FrameRef frame);

    int GetPendingCount();

    FrameSlot FindFrame(FrameKey key);

    FrameMeta FindFrameEntry(FrameKey key);
}

internal interface IFrameQueueWriter : IQueueWriter<FrameRef>, IDisposable
{
    void EnqueueFrame(FrameRef frame);

    FrameSlot FindFrame(FrameKey key);

    FrameMeta FindFrameEntry(FrameKey key);

    int GetPendingCount();
}

internal struct FrameEntry
{
    public FrameId frameId;
    public FrameDetails Details;
}

internal interface ISubscriberRegistry
{
    bool IsSubscribed(Guid subscriberId, SubscriberInfo subscriberInfo);
}
