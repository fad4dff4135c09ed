using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Gardalor.Config;
using Gardalor.DecodingProviding;
using Gardalor.GUI.DecodedVideo;
using Gardalor.GUI.Sound;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Tour;

namespace Gardalor.GUI
{
    /// <summary>What a viewer's caption may show.</summary>
    [Flags]
    public enum ViewerTitleInfoType
    {
        None = 0,
        CurrentDate = 1,
        CurrentTime = 2,
        Time = CurrentTime,
        Position = 4,
        ViewerDescription = 8,
        MessAboutStateDisableAlternative = 16
    }

    /// <summary>How a viewer's caption is drawn.</summary>
    public class CaptionParameters
    {
        public double CaptionFontSize { get; set; } = 12;
    }

    /// <summary>What a viewer's caption shows, and how.</summary>
    public interface IViewerTitleParameters
    {
        CaptionParameters CaptionParameters { get; }

        bool IsShown(ViewerTitleInfoType infoType);
    }

    public abstract class ViewerTitleParametersBase : IViewerTitleParameters
    {
        public CaptionParameters CaptionParameters { get; set; } = new CaptionParameters();

        protected ViewerTitleInfoType InfoTypes { get; set; }

        public bool IsShown(ViewerTitleInfoType infoType)
        {
            return (InfoTypes & infoType) == infoType;
        }
    }

    /// <summary>A live viewer's caption: the client's names for what it shows.</summary>
    public class ViewerTitleParameters : ViewerTitleParametersBase
    {
        public void ActivateInfoType(ViewerTitleInfoType infoType)
        {
            InfoTypes |= infoType;
        }

        public void ShowOptionally(ViewerTitleInfoType infoType)
        {
            ActivateInfoType(infoType);
        }

        public void SetViewerTitleInfoType(ViewerTitleInfoType infoTypes)
        {
            InfoTypes = infoTypes;
        }
    }

    public class RtViewerTitleParameters : ViewerTitleParameters
    {
        public void SetInfoTypes(ViewerTitleInfoType infoTypes)
        {
            SetViewerTitleInfoType(infoTypes);
        }
    }

    /// <summary>
    /// What a live viewer plays: by default the channel of the configuration with its settings, from the program's
    /// real-time channels; the programs override what their viewers do otherwise.
    /// </summary>
    public class RtViewerInitParams : ArchiveViewerInitParams
    {
        public override SecChannel SecChannel
        {
            get
            {
                if (ChDef != null || ChannelsConfigReader == null || !ChannelsConfigReader.ConfigExists)
                    return ChDef;
                var config = ChannelsConfigReader.FindChannelConfig(ChannelId);
                return config == null ? null : config.ChDef;
            }
        }

        public override string ChannelName
        {
            get { return SecChannel == null ? string.Empty : SecChannel.Name; }
        }

        public virtual string ChannelDescription
        {
            get { return SecChannel == null ? string.Empty : SecChannel.Description; }
        }

        /// <summary>The channel played (null: the viewer asks its video source for it).</summary>
        public virtual RealTimeCameraChannel RealTimeCameraChannel
        {
            get { return RtChannelsProvider == null ? null : RtChannelsProvider.GetRealTimeCameraChannel(ChannelId); }
        }

        public virtual PreferableStreamTypes PreferableStreamType
        {
            get { return PreferableStreamTypes.Main; }
        }

        public virtual IViewerTitleParameters ViewerTitleParameters
        {
            get { return new ViewerTitleParameters(); }
        }

        public virtual bool IsRealTimeDisabled
        {
            get { return false; }
        }

        public virtual bool IsPreviewImagesEnabled
        {
            get { return true; }
        }

        public virtual List<PtzTour> PtzTourList
        {
            get { return SecChannel == null ? new List<PtzTour>() : SecChannel.PTZTours; }
        }

        public virtual bool IsPtzEnabled
        {
            get { return SecChannel != null && SecChannel.IsPTZ; }
        }

        public virtual bool IsProxyEnabled
        {
            get { return SecChannel != null && SecChannel.IsProxyEnabled; }
        }

        public virtual RotationModes MainStreamRotationMode
        {
            get { return SecChannel == null ? RotationModes.None : SecChannel.MainStreamRotationMode; }
        }

        public virtual RotationModes AltStreamRotationMode
        {
            get { return SecChannel == null ? RotationModes.None : SecChannel.AltStreamRotationMode; }
        }

        public virtual bool UseAlternativeStream
        {
            get { return SecChannel != null && SecChannel.UseAlternativeStream; }
        }

        public virtual bool HasMainSoundStream
        {
            get { return false; }
        }

        public virtual bool HasAlternativeSoundStream
        {
            get { return false; }
        }

        public virtual AdditionalDecodingInfo AdditionalDecodingInfo
        {
            get { return SecChannel == null ? AdditionalDecodingInfo.Empty : SecChannel.GetAdditionalDecodingInfo(); }
        }
    }

    /// <summary>How a live viewer shows its channel.</summary>
    public class RtViewerSettings
    {
        public ChannelDisplayModes DisplayMode { get; set; } = ChannelDisplayModes.BestFit;

        /// <summary>The motion's rectangles are drawn whatever the play parameters say.</summary>
        public bool IsForceDrawMotionRects { get; set; }

        /// <summary>The viewer offers its context menu (the PTZ commands of a PTZ channel).</summary>
        public bool UseContextMenu { get; set; }
    }

    /// <summary>What a viewer has shown so far.</summary>
    public class ViewerStatisticHolder
    {
        public bool IsDecodedAnyFrame { get; set; }
    }

    /// <summary>The picture of a viewer: the decoded pictures of a stream of a channel, turned as the channel is set.</summary>
    public class VideoFrameViewer : Border
    {
        private readonly Image _picture = new Image();
        private IDisposable _receiving;

        public VideoFrameViewer()
        {
            Background = Brushes.Black;
            Child = _picture;
            DisplayMode = ChannelDisplayModes.BestFit;
        }

        public ViewerStatisticHolder ViewerStatisticHolder { get; } = new ViewerStatisticHolder();

        public ChannelDisplayModes DisplayMode
        {
            get { return _picture.Stretch == Stretch.Fill ? ChannelDisplayModes.AutoStretch : ChannelDisplayModes.BestFit; }
            set { _picture.Stretch = value == ChannelDisplayModes.AutoStretch ? Stretch.Fill : Stretch.Uniform; }
        }

        /// <summary>Shows the stream's pictures from the provider in place of what it showed.</summary>
        internal void ReceiveFrames(DecodedVideoProvider provider, RealTimeCameraChannel channel, bool alternative, RotationModes rotation)
        {
            StopReceiveFrames();
            _picture.LayoutTransform = rotation == RotationModes.None ? Transform.Identity : new RotateTransform(Angle(rotation));
            IDisposable receiving = null;
            receiving = _receiving = provider.SubscribeVideo(channel, alternative, picture =>
            {
                var frame = DecodedVideoProviderCreator.ToBitmapSource(picture);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (_receiving != receiving)
                        return;
                    _picture.Source = frame;
                    ViewerStatisticHolder.IsDecodedAnyFrame = true;
                }));
            });
        }

        private static double Angle(RotationModes rotation)
        {
            switch (rotation)
            {
                case RotationModes.By90ClockwiseDegree:
                    return 90;
                case RotationModes.By90AntiClockwiseDegree:
                    return -90;
                default:
                    return 180;
            }
        }

        public void StopReceiveFrames()
        {
            _receiving?.Dispose();
            _receiving = null;
        }

        public void Clear()
        {
            StopReceiveFrames();
            _picture.Source = null;
        }
    }

    /// <summary>
    /// The live viewer of one channel (the configurator's camera previews): after Initialize, GoToChannel plays the
    /// channel that the params give (their real-time channel, else the one of their video source) through the decoded
    /// video provider that the program handed the params (VideoViewerInitParamsDependencyInjector), and the sound of
    /// that stream when the params have it and the state applied turned the sound player on.
    /// </summary>
    public partial class RtViewer : UserControl, IPluginRtViewer
    {
        private readonly Grid _overlay = new Grid();
        private VideoViewerInitParams _initParams;
        private SoundPlayerConfig _soundPlayerConfig;
        private IDisposable _soundReceiving;
        private LiveSoundPlayer _soundPlayer;

        public RtViewer()
        {
            var root = new Grid();
            root.Children.Add(VideoFrameViewer);
            root.Children.Add(_overlay);
            Content = root;
        }

        public VideoFrameViewer VideoFrameViewer { get; } = new VideoFrameViewer();

        public Guid ChannelId { get; private set; }

        /// <summary>The channel played, null before GoToChannel or when there is none.</summary>
        public RealTimeCameraChannel CurChannel { get; private set; }

        public void Initialize(VideoViewerInitParams initParams)
        {
            if (initParams == null)
                throw new ArgumentNullException("initParams");
            _initParams = initParams;
        }

        public void ApplySettings(RtViewerSettings settings)
        {
            if (settings != null)
                VideoFrameViewer.DisplayMode = settings.DisplayMode;
        }

        /// <summary>Takes the state's sound player (on or off, volume) for the channels played from now on.</summary>
        public void ApplyState(VideoViewerState state)
        {
            if (state == null)
                throw new ArgumentNullException("state");
            var channelConfig = state.Config == null ? null : state.Config.ChannelConfig;
            _soundPlayerConfig = channelConfig == null ? null : channelConfig.SoundPlayer;
        }

        /// <summary>The volume slider moved: the sound played takes its value (0 to 100).</summary>
        public void VolumeSliderOnValueChanged(double volume)
        {
            int value = (int)Math.Round(volume);
            if (_soundPlayerConfig != null)
                _soundPlayerConfig.Volume = value;
            var player = _soundPlayer;
            if (player != null)
                player.Volume = value;
        }

        /// <summary>Plays the channel (Guid.Empty: nothing).</summary>
        public void GoToChannel(Guid channelId)
        {
            VideoFrameViewer.Clear();
            StopSound();
            ChannelId = channelId;
            CurChannel = null;
            if (channelId == Guid.Empty || _initParams == null)
                return;
            _initParams.SetChannelId(channelId);
            var rtParams = _initParams as RtViewerInitParams;
            if (rtParams != null && rtParams.IsRealTimeDisabled)
                return;
            var provider = _initParams.VideoSource as DecodedVideoProvider;
            CurChannel = (rtParams == null ? null : rtParams.RealTimeCameraChannel) ?? (provider == null ? null : provider.GetChannel(channelId));
            if (CurChannel == null || provider == null)
                return;
            bool alternative = rtParams != null && rtParams.PreferableStreamType == PreferableStreamTypes.Alternative;
            var rotation = rtParams == null ? RotationModes.None : alternative ? rtParams.AltStreamRotationMode : rtParams.MainStreamRotationMode;
            VideoFrameViewer.ReceiveFrames(provider, CurChannel, alternative, rotation);
            if (_soundPlayerConfig != null && _soundPlayerConfig.IsEnabled
                && (alternative ? rtParams.HasAlternativeSoundStream : rtParams != null && rtParams.HasMainSoundStream))
                StartSound(provider, alternative);
        }

        /// <summary>The sound of the stream played, to the speakers at the state's volume.</summary>
        private void StartSound(DecodedVideoProvider provider, bool alternative)
        {
            var player = _soundPlayer = new LiveSoundPlayer(_soundPlayerConfig.Volume);
            bool failed = false;
            _soundReceiving = provider.SubscribeSound(CurChannel, alternative, (pcm, frame) =>
            {
                if (failed)
                    return;
                try
                {
                    player.Play(pcm, frame.SamplesPerSecond, frame.Channels);
                }
                catch (Exception e)
                {
                    // Logged once: the following portions would fail the same way.
                    failed = true;
                    Logger.LogException(e, "Playing the sound of channel " + ChannelId);
                }
            });
        }

        private void StopSound()
        {
            _soundReceiving?.Dispose();
            _soundReceiving = null;
            _soundPlayer?.Dispose();
            _soundPlayer = null;
        }

        /// <summary>Shows or hides what is drawn over the video.</summary>
        public void ShowSelectedElements(bool show)
        {
            _overlay.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        public void ClearViewer()
        {
            VideoFrameViewer.Clear();
            StopSound();
        }

        public void Dispose()
        {
            VideoFrameViewer.Clear();
            StopSound();
            CurChannel = null;
        }
    }
}
