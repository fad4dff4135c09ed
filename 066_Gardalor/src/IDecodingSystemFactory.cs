/// <summary>
/// Builds a decoding system for one source and stream type, and returns its frame queue writer.
/// </summary>
interface IDecodingSystemFactory
{
    IFrameQueueWriter CreateDecodingSystem(Gardalor.IpDevices.ChannelStreamTypes streamType, System.Guid srcId, int maxRawFramesInQueue, Gardalor.Config.RotationModes rotationMode, FrameQueueId subscriber);
}
