/*
 * Disposable reader that returns a status and one frame per call, with a settable timeout.
 */
using System;
using Basic.Parsing.ContentLevel;

public interface IFrameReader : IDisposable
{
    ReadFrameStatus ReadFrame(out FrameInfo frameInfo);
    void SetReadTimeout(TimeSpan timeout);
}
