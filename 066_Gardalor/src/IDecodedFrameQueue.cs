/// <summary>
/// Frame queue contract: frames are enqueued by reference, and decoded frames and their status are
/// read per queue id.
/// </summary>
public interface IDecodedFrameQueue
{
    void Dispose();
    void EnqueueFrame(Gardalor.RealTimeFrameProviding.FrameRef frame);
    int QueueLength();
    DecodedFrame2 GetDecodedFrame(FrameQueueId queueId);
    FrameStatusResult GetFrameStatus(FrameQueueId queueId);
}
