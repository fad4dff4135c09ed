/*
 * Searches and plays back a device's own archive. A search by time (ArchiveSearchTimePar) within a
 * range returns a result code and a video or sound frame, while ArchiveFrameBookmarkInfo marks a
 * position that FindNextFrame advances by ref and that GoToFrame and SwitchPlaybackDirection take;
 * frames and events also arrive through NewRawFrame and NewRawEvent.
 */
using System;
using System.Security;
using Gardalor.Frames;
using Gardalor.Frames.Sound;
using Gardalor.Events;
using Gardalor.Extensions;

namespace Gardalor.IpDevices.Storage.Archive
{
    /// <summary>
    /// Параметры поиска в архиве по времени
    /// </summary>
    [Serializable]
    public struct ArchiveSearchTimePar
    {
        public DateTime dateTime;
        public ArchiveSearchTimeOption option;
    }

    /// <summary>
    /// The struct is a value type, so the FindNextFrame overloads take it by ref to hand the
    /// updated position back to the caller, while GoToFrame and SwitchPlaybackDirection get a copy.
    /// </summary>
    [Serializable]
    public struct ArchiveFrameBookmarkInfo
    {
        /// <summary>
        /// Позиция в целой части секунды.
        /// </summary>
        public int IntegerPartPosition;

        /// <summary>
        /// Позиция в дробной части секунды.
        /// </summary>
        public int FractionalPartPosition;

        /// <summary>
        /// Отметка времени видеокадра.
        /// </summary>
        public DateTime FrameDateTime;

        /// <summary>
        /// Расстояние найденной позиции от границы дуплицирования.
        /// </summary>
        public double IntegerPartPositionDistance;

        /// <summary>
        /// Порядок воспроизведения.
        /// </summary>
        public PlaybackDirectionEnum PlaybackDirection;
    }

    public interface IDeviceArchiveController
    {
        void Release();

        /// <summary>
        /// The millisecond and second searches differ in their result types; both fill frame
        /// through out, so an implementation must assign it even when nothing is found.
        /// </summary>
        FindFrameMillisecondOptionResults FindFrameMillisecondOption(ArchiveSearchTimePar searchTimePar,
                                                                     ChannelStreamTypes channelStreamType,
                                                                     double range, out RawImageFrame frame);

        FindFrameSecondOptionResults FindFrameSecondOption(ArchiveSearchTimePar searchTimePar,
                                                           ChannelStreamTypes channelStreamType,
                                                           double range, out RawImageFrame frame);


        /// <summary>
        /// Sound searches mirror the video ones, with RawSoundFrame in place of RawImageFrame.
        /// </summary>
        FindFrameMillisecondOptionResults FindSoundFrameMillisecondOption(ArchiveSearchTimePar searchTimePar,
                                                                          ChannelStreamTypes channelStreamType,
                                                                          double range, out RawSoundFrame frame);

        FindFrameSecondOptionResults FindSoundFrameSecondOption(ArchiveSearchTimePar searchTimePar,
                                                                ChannelStreamTypes channelStreamType,
                                                                double range, out RawSoundFrame frame);

        /// <summary>
        /// This overload takes no stream and returns no frame; the one below names the stream and
        /// also hands out the frame.
        /// </summary>
        bool FindNextFrame(ref ArchiveFrameBookmarkInfo bookmarkInfo);

        bool FindNextFrame(ChannelStreamTypes channelStreamType, ref ArchiveFrameBookmarkInfo bookmarkInfo,
                           out RawFrame frame);

        bool FindSoundNextFrame(ref ArchiveFrameBookmarkInfo bookmarkInfo);

        bool FindSoundNextFrame(ChannelStreamTypes channelStreamType, ref ArchiveFrameBookmarkInfo bookmarkInfo,
                                out RawFrame frame);


        /// <summary>
        /// GoToFrame returns bool, but GoToNextFrame without a stream returns nothing, so only its
        /// stream overload gives a result.
        /// </summary>
        bool GoToFrame(ArchiveFrameBookmarkInfo bookmarkInfo);

        void GoToNextFrame();

        bool GoToNextFrame(ChannelStreamTypes channelStreamType);

        bool SwitchPlaybackDirection(PlaybackDirectionEnum playbackDirection, ArchiveFrameBookmarkInfo bookmarkInfo);

        void FlowControl(FlowControlCommands flowControlCommand, int speedParameter);

        event NewRawFrameEventHandler NewRawFrame;
        event NewRawEventHandler NewRawEvent;
    }
}
