/*
 * Builds a CameraStatistic snapshot for one channel from live stream statistics and the archive.
 * If the channel has a real-time object, the code reads the 5-second average bitrates of the main,
 * alternative and sound streams. It flags each stream that has a long-lived subscriber but a
 * bitrate under 100, and ComputeAptivity folds these facts into a status. The archive reader, when
 * given, supplies the recorded bitrate. The live video bitrates are converted to megabits before
 * the result is constructed.
 */
using System;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.RealTimeFrameProviding.Statistics;
using Gardalor.IpDevices;
using Gardalor.Monitoring;
using Gardalor.NewArchive;

public static class CameraStatisticFactory
{
    /// <summary>
    /// Both windows are 60 seconds. The first is the subscriber age passed to
    /// AnyLongLivedSubscriber. The second decides whether a flagged channel gets one of the
    /// subscriber exception statuses (if it is at least this old) or Failed (if it is younger).
    /// </summary>
    readonly static double _allowableChannelStopSeconds = TimeSpan.FromSeconds((double) 60).TotalSeconds;
    readonly static double _allowableStatisticLoadSeconds = TimeSpan.FromSeconds((double) 60).TotalSeconds;
    public static CameraStatistic GetCameraStatistic(SecChannel secChannel, ArchiveReader archiveReader, IRtChannelsProvider rtChannelsProvider)
    {
        double mainBps=0;
        double alternalBps=0;
        double soundBps=0;
        double recBps = 0;
        var secChannelId = secChannel.Id;

        var realTimeCameraChannel = rtChannelsProvider.GetRealTimeCameraChannel(secChannelId);
        // Status stays Ok when the channel has no real-time object.
        CameraStatus status = CameraStatus.Ok;
        if (realTimeCameraChannel != null)
        {
            var channelStatistics = realTimeCameraChannel.GetStreamsStatistics();
            StreamStatistics mainStreamStatistics;
            if (channelStatistics.TryGetStreamStatistics(ChannelStreamTypes.MainVideo, out mainStreamStatistics))
            { 
                // A stream with no statistics entry keeps a bitrate of 0.
                mainStreamStatistics.TryGetAvgFrameBitrate5Sec(out mainBps);
            }
            StreamStatistics alternalStreamStatistics;
            if (channelStatistics.TryGetStreamStatistics(ChannelStreamTypes.AlternativeVideo, out alternalStreamStatistics))
            {
                alternalStreamStatistics.TryGetAvgFrameBitrate5Sec(out alternalBps);
            }
            StreamStatistics soundStreamStatistics;
            if (channelStatistics.TryGetStreamStatistics(ChannelStreamTypes.MainSound, out soundStreamStatistics))
            {
                soundStreamStatistics.TryGetAvgFrameBitrate5Sec(out soundBps);
            }

            var mainSubscriberExist = realTimeCameraChannel.AnyLongLivedSubscriber(ChannelStreamTypes.MainVideo, _allowableChannelStopSeconds);
            var alternalSubscriberExist = realTimeCameraChannel.AnyLongLivedSubscriber(ChannelStreamTypes.AlternativeVideo, _allowableChannelStopSeconds);
            var soundSubscriberExist = realTimeCameraChannel.AnyLongLivedSubscriber(ChannelStreamTypes.MainSound, _allowableChannelStopSeconds);
            var mainSubscriberException = mainSubscriberExist && IsZeroBandWidth(mainBps);
            var alternalSubscriberException = alternalSubscriberExist && IsZeroBandWidth(alternalBps);
            var soundSubscriberException = soundSubscriberExist && IsZeroBandWidth(soundBps);
            bool haveBandWidthException = mainSubscriberException || alternalSubscriberException || soundSubscriberException;
            // The age is an absolute difference, so a creation time 60 or more seconds in the
            // future also counts as long ago.
            bool createTimeIsLongTimeAgo = Math.Abs((realTimeCameraChannel.CreateTime - DateTime.UtcNow).TotalSeconds) >= _allowableStatisticLoadSeconds;
            // Outcomes: with no long-lived subscriber the result is null, hence Failed. With
            // subscribers but no flagged stream it is true, hence Ok. A flagged stream on a
            // channel at least 60 seconds old gives false, and the first flagged stream in the
            // order main, alternative, sound picks the status. A flagged stream on a younger
            // channel gives null, hence Failed.
            switch (ComputeAptivity(mainSubscriberExist || alternalSubscriberExist || soundSubscriberExist, haveBandWidthException, createTimeIsLongTimeAgo))
            {
                case (false):
                    if (mainSubscriberException)
                    {
                        status = CameraStatus.HasSubscriberException;
                    }
                    else if (alternalSubscriberException)
                    {
                        status = CameraStatus.AlternateHasSubscriberException;
                    }
                    else if (soundSubscriberException)
                    {
                        status = CameraStatus.SoundHasSubscriberException;
                    }
                    break;
                case (true):
                    status = CameraStatus.Ok;
                    break;
                default:
                    status = CameraStatus.Failed;
                    break;
            }
        }

        if (archiveReader != null)
        {
            recBps = archiveReader.GetChannelsStructureReader().GetIntervalBps(secChannelId, Gardalor.NewArchive.MediaTypes.Main);
        }

        // Converts bytes per second to megabits, e.g. 262144 × 8 / 1024 / 1024 = 2. recBps is
        // passed on unconverted, and the sound bitrate is not passed at all.
        var mainMpBps = mainBps * 8/*bit*/ / 1024/*kbit*/ / 1024;//mbit
        var alternalMpBps = alternalBps * 8/*bit*/ / 1024/*kbit*/ / 1024;//mbit

        CameraStatistic helpStatistic = new CameraStatistic(
            secChannelId, secChannel.Name, secChannel.UseAlternativeStream, mainMpBps, alternalMpBps, recBps, status);

        return helpStatistic;

    }
    /// <summary>
    /// The caller treats the null result as Failed, so null covers both a missing subscriber and a
    /// flagged stream on a young channel.
    /// </summary>
    private static bool? ComputeAptivity(bool channelExist, bool haveBandWidthException, bool createTimeIsLongTimeAgo)
    {
        if(!channelExist)
        {
            return null;
        }
        
        if (!haveBandWidthException)
        {
            return true;
        }
        
        if(createTimeIsLongTimeAgo)
        {
            return false;
        }

        return null;
    }

    private static bool IsZeroBandWidth(double bps)
    {
        // Any bitrate under 100, including a 0 left by a missing statistic, counts as zero
        // bandwidth.
        return bps < 100;
    }
}
