/*
 * Viewer settings for real-time video opened from the plans: main stream only, no sound, no
 * previews, and a rotation mode fixed at construction. The real-time channel is null until
 * SetRtChannel supplies it, and ChannelName follows that channel.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;

namespace Configurator.VideoViewerInitParams
{
    /// <summary>
    /// Параметры для окна с видеороликом реального времени из планов
    /// </summary>
    class ConfiguratorPlansRtViewerInitParams : RtViewerInitParams
    {
        private RotationModes _mainStreamRotationMode;
        private Gardalor.RealTimeFrameProviding.RealTimeCameraChannel _rtChannel;

        /// <summary>
        /// Параметры для окна с видеороликом реального времени из планов
        /// </summary>
        /// <param name="mainStreamRotationMode">Режим поворота реального видеоролика</param>
        public ConfiguratorPlansRtViewerInitParams(RotationModes mainStreamRotationMode)
        {
            _mainStreamRotationMode = mainStreamRotationMode;
        }

        public override PreferableStreamTypes PreferableStreamType
        {
            get { return PreferableStreamTypes.MainStream; }
        }

        public override bool UseAlternativeStream
        {
            get { return false; }
        }

        public override bool HasMainSoundStream
        {
            get { return false; }
        }

        public override bool HasAlternativeSoundStream
        {
            get { return false; }
        }

        public override bool IsRealTimeDisabled
        {
            get { return false; }
        }

        public override RotationModes MainStreamRotationMode
        {
            get { return _mainStreamRotationMode; }
        }

        public override bool IsPreviewImagesEnabled
        {
            get { return false; }
        }

        public override Gardalor.RealTimeFrameProviding.RealTimeCameraChannel RealTimeCameraChannel
        {
            get { return _rtChannel; }
        }

        public override string ChannelName
        {
            get
            {
                // Before SetRtChannel is called, or after it is given null, the name is an empty
                // string rather than a null dereference.
                if (_rtChannel == null)
                    return "";

                return _rtChannel.Name;
            }
        }

        /// <summary>
        /// Can be called again to switch channels; RealTimeCameraChannel and ChannelName show the
        /// latest value on their next read.
        /// </summary>
        public void SetRtChannel(Gardalor.RealTimeFrameProviding.RealTimeCameraChannel rtChannel)
        {
            _rtChannel = rtChannel;
        }
    }
}
