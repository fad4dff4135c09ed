using System;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Receives raw video frames and reports the time of the last frame received.
/// </summary>
internal interface IVideoFrameSink
{ // Методы
    DateTime GetLastFrameTime(); // Метод получения времени последнего кадра

    void ProcessVideoFrame(RawFrameWrapper fr); // Метод обработки видеокадра
}
