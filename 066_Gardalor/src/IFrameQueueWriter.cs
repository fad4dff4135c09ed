using System;
using CommonTools.DataQueue;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Очередь кадров для декодирования.
/// </summary>
internal interface IFrameQueueWriter : IQueueWriter<FrameRef>, IDisposable
{
    /// <summary>Добавление кадра.</summary>
    /// <param name="frame">Фрейм для декодирования.</param>
    void EnqueueFrame(FrameRef frame);

    /// <summary>
    /// Removes a decoded frame for the given queue id.
    /// </summary>
    DecodedFrame2 DequeueFrame(FrameQueueId id);
    /// <summary>
    /// Returns frame status without removing the frame.
    /// </summary>
    FrameStatusResult PeekFrameInfo(FrameQueueId id);

    /// <summary>Количество фреймов в очереди.</summary>
    int GetPendingCount();
} //IFrameQueueWriter
