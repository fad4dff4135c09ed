/// <summary>
/// Takes raw video frames and reports the time of the last frame.
/// </summary>
internal interface IVideoFrameConsumer
{
	System.DateTime GetLastFrameTime();

	void ProcessVideoFrame(Gardalor.RealTimeFrameProviding.RawFrameWrapper fr);
}
