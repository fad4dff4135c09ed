/*
 * Lets one frame in every step through, where step is the measured input fps divided by the target
 * fps, truncated and at least 1. AdvanceFrame must be called for each incoming frame before
 * ShouldProcessFrame.
 */
using Gardalor.Util;
using System;

/// <summary>
/// Пропускает часть кадров, чтобы обработка шла примерно с заданной частотой
/// </summary>
internal class FrameRateLimiter
{
    private int _optimalFps;
    private DateTimeFlowStatistics _statistic;
    private int _frameIndex = -1;

    internal FrameRateLimiter(DateTimeFlowStatistics stat, int optFps)
    {
        _statistic = stat;
        _optimalFps = optFps;
    }

    internal void AdvanceFrame()
    {
        if (_frameIndex == int.MaxValue)
            _frameIndex = -1;
        _frameIndex++;
    }

    internal bool ShouldProcessFrame()
    {
        int step = 1;
        if (_statistic != null)
        {
            double fps = _statistic.Fps;
            double ratio = fps / _optimalFps;
            // Example: 25 fps against a target of 10 gives 2.5, truncated to 2, so frames 0, 2, 4
            // and so on pass.
            step = (int)Math.Truncate(ratio);
            if (step == 0)
                step = 1;
        }
        return _frameIndex % step == 0;
    }
}
