/*
 * Keeps a per-channel snapshot of real-time video stream statistics and turns it into resolution,
 * bitrate, frame rate and GOV length for the ONVIF server. A thread started by the constructor
 * waits a minute, then once a minute asks the provider for all real-time camera channels and
 * replaces each channel's snapshot in a concurrent dictionary. Getters only read the latest
 * snapshot and never wait for a refresh. Before the first pass, or when a channel, stream or
 * figure is missing or not positive, each getter returns a fixed default.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Gardalor;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Util;
using Gardalor.RealTimeFrameProviding;
using Gardalor.RealTimeFrameProviding.Statistics;
using Gardalor.Util;

internal class StreamStatisticsUpdater : IDisposable
{
    /// <summary>
    /// Defaults returned whenever the matching figure cannot be measured.
    /// </summary>
    private const int DefaultBitrate = 2000;
    private const int DefaultFramerate = 25;
    private const int DefaultGovLength = 50;

    private static readonly Resolution
        DefaultResolution = new Resolution(1920, 1080);

    private readonly IRtChannelsProvider _rtChannelsProvider;
    /// <summary>
    /// Volatile so the loop thread sees the flag set by Dispose without a lock.
    /// </summary>
    private volatile bool _isDisposed;

    /// <summary>
    /// Entries are added or overwritten but never removed, so a channel that disappears keeps its
    /// last snapshot.
    /// </summary>
    private readonly
        ConcurrentDictionary<Guid,
            ChannelStreamStatistics> _statisticsByChannel =
            new ConcurrentDictionary<Guid, ChannelStreamStatistics>();

    public StreamStatisticsUpdater(IRtChannelsProvider rtChannelsProvider)
    {
        _rtChannelsProvider = rtChannelsProvider;
        ThreadUtils.StartThread(UpdateStatisticsLoop, "OnvifServiceStreamStatisticsUpdater");
    }

    public void Dispose()
    {
        // Only sets the flag; the loop stops at its next check, which can be up to a minute later.
        _isDisposed = true;
    }

    public Resolution GetResolution(Guid channelId, ChannelStreamTypes streamType)
    {
        StreamStatistics statistics;
        if (!TryGetVideoStreamStatistics(channelId, streamType, out statistics))
        {
            return DefaultResolution;
        }

        StreamSizeStatistic streamSize;
        // An empty size counts as unknown and also gives 1920x1080.
        if (!statistics.TryGetStreamSize(out streamSize) || streamSize.Size == Int32Size.Empty)
        {
            return DefaultResolution;
        }

        return new Resolution(streamSize.Size.Width, streamSize.Size.Height);
    }

    public int GetBitrate(Guid channelId, ChannelStreamTypes streamType)
    {
        StreamStatistics statistics;
        if (!TryGetVideoStreamStatistics(channelId, streamType, out statistics))
        {
            return DefaultBitrate;
        }

        double bitrate;
        if (!statistics.TryGetAvgFrameBitrate5Sec(out bitrate) || bitrate <= 0)
        {
            return DefaultBitrate;
        }

        // For example, an average of 256000 gives 256000 / 1024 * 8 = 2000; Math.Round rounds
        // halves to the even neighbour.
        return (int) Math.Round(bitrate / 1024 * 8);
    }

    public int GetFramerate(Guid channelId, ChannelStreamTypes streamType)
    {
        StreamStatistics statistics;
        if (!TryGetVideoStreamStatistics(channelId, streamType, out statistics))
        {
            return DefaultFramerate;
        }

        double framesInterval;
        if (!statistics.TryGetAvgFramesIntervalMs(out framesInterval) || framesInterval <= 0)
        {
            return DefaultFramerate;
        }

        // For example, a 40 ms interval gives 1000 / 40 = 25; an 80 ms interval gives 12.5, which
        // rounds to 12.
        return (int) Math.Round(1000 / framesInterval);
    }

    public int GetGovLength(Guid channelId, ChannelStreamTypes streamType)
    {
        StreamStatistics statistics;
        if (!TryGetVideoStreamStatistics(channelId, streamType, out statistics))
        {
            return DefaultGovLength;
        }

        double govInterval;
        // Both averages must exist and be positive; if either is missing the default is returned,
        // so the division below never divides by zero.
        var hasGovInterval = statistics.TryGetAvgGovIntervalMs(out govInterval) && govInterval > 0;
        double framesInterval;
        var hasFramesInterval = statistics.TryGetAvgFramesIntervalMs(out framesInterval) && framesInterval > 0;
        if (!hasGovInterval || !hasFramesInterval)
        {
            return DefaultGovLength;
        }

        // Frames per GOV, for example 2000 ms / 40 ms = 50.
        return (int) Math.Round(govInterval / framesInterval);
    }

    private bool TryGetVideoStreamStatistics(Guid channelId, ChannelStreamTypes videoStreamType,
        out StreamStatistics streamStatistics)
    {
        ChannelStreamStatistics channelStatistics;
        // A channel with no snapshot and a stream type the snapshot does not hold both give false
        // with null.
        if (_statisticsByChannel.TryGetValue(channelId, out channelStatistics) &&
            channelStatistics.TryGetStreamStatistics(videoStreamType,
                out streamStatistics))
        {
            return true;
        }

        streamStatistics = null;
        return false;
    }

    private void UpdateStatisticsLoop()
    {
        try
        {
            // The first pass starts only after one minute, so every getter returns defaults until
            // then.
            Thread.Sleep(60_000);
            while (!_isDisposed)
            {
                try
                {
                    foreach (var channel in _rtChannelsProvider.GetAllRealTimeCameraChannels())
                    {
                        // A new snapshot object is built and stored under the key rather than
                        // changed in place, so a reader gets either the old snapshot or the new
                        // one whole.
                        var channelStatistics = ChannelStreamStatistics.ExtractFrom(channel.GetStreamsStatistics());
                        _statisticsByChannel[channel.ChannelId] = channelStatistics;
                    }
                }
                catch (Exception ex)
                {
                    // A failed pass is logged, the loop goes on, and the earlier snapshots stay in
                    // use.
                    OnvifLog.LogInfoException(ex,
                        "Failed to update stream statistics for ONVIF server");
                }

                Thread.Sleep(60_000);
            }
        }
        catch (Exception ex)
        {
            // Anything thrown outside the per-pass handler, for example during a sleep, is logged
            // and ends the thread, and snapshots stop updating.
            OnvifLog.LogInfoException(ex, "Stream statistics updating thread for ONVIF server aborted");
        }
    }

    /// <summary>
    /// Snapshot of the main and alternative stream statistics for one channel; the setters are
    /// private and only ExtractFrom fills them, so any other stream type is never found.
    /// </summary>
    private class ChannelStreamStatistics
    {
        private const ChannelStreamTypes MainStreamType = ChannelStreamTypes.Main;
        private const ChannelStreamTypes AlternativeStreamType = ChannelStreamTypes.Alternative;

        private ChannelStreamStatistics()
        {
        }

        private StreamStatistics MainVideoStreamStatistics { get; set; }

        private StreamStatistics AlternativeVideoStreamStatistics { get; set; }

        public static ChannelStreamStatistics ExtractFrom(ChannelStatistics channelStatistics)
        {
            var result = new ChannelStreamStatistics();
            StreamStatistics mainStatistics;
            // A stream that is absent leaves its property null, which TryGetStreamStatistics
            // reports as not found.
            if (channelStatistics.TryGetStreamStatistics(ChannelStreamTypes.Main,
                out mainStatistics))
            {
                result.MainVideoStreamStatistics = mainStatistics;
            }

            StreamStatistics alternativeStatistics;
            if (channelStatistics.TryGetStreamStatistics(ChannelStreamTypes.Alternative,
                out alternativeStatistics))
            {
                result.AlternativeVideoStreamStatistics = alternativeStatistics;
            }

            return result;
        }

        public bool TryGetStreamStatistics(ChannelStreamTypes videoStreamType,
            out StreamStatistics streamStatistics)
        {
            if (videoStreamType == ChannelStreamTypes.Main && MainVideoStreamStatistics != null)
            {
                streamStatistics = MainVideoStreamStatistics;
                return true;
            }

            if (videoStreamType == ChannelStreamTypes.Alternative && AlternativeVideoStreamStatistics != null)
            {
                streamStatistics = AlternativeVideoStreamStatistics;
                return true;
            }

            streamStatistics = null;
            return false;
        }
    }
}
