using System;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Takes frames from a channel and keeps the time of the last one.
/// </summary>
internal interface IVideoFrameSink
{
    DateTime GetFrameTime();

    //
    // Summary:
    //     обрабатывает пришедший из канала кадр
    void ProcessVideoFrame( RawFrameWrapper fr );
}
