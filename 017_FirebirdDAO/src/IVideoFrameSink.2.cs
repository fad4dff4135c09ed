/// <summary>
/// Receives raw video frames for processing and reports a frame time.
/// </summary>
interface IVideoFrameSink{
    System.DateTime GetFrameTime ();
    void ProcessVideoFrame (Gardalor.RealTimeFrameProviding.RawFrameWrapper fr);
}
