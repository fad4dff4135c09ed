/*
 * Processes raw video frames and reports a frame time.
 */
using System;
using Gardalor.RealTimeFrameProviding;

internal interface IVideoFrameProcessor
{
    DateTime GetFrameTime();
    void ProcessVideoFrame(RawFrameWrapper fr);
}
