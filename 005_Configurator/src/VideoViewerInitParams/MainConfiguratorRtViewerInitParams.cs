/*
 * Viewer settings for showing a channel's main stream in real time in the configurator. The main
 * stream is preferred, the alternative stream is not used, previews are off, and the title shows
 * the current date and time with caption font size 9. The one rotation mode given to the
 * constructor is reported for both streams. Main stream sound stays off until
 * SetHasMainSoundStream(true) is called, and that flag drives both HasMainSoundStream and
 * IsSoundReceivingEnabled.
 */
using System;
using Gardalor;
using Gardalor.Config;
using Gardalor.DecodingProviding;
using Gardalor.GUI;

namespace Configurator.VideoViewerInitParams
{
    /// <summary>
    /// Параметры окна с видеороликом основного потока
    /// </summary>
    class MainConfiguratorRtViewerInitParams : RtViewerInitParams
    {
        private readonly IChannelsConfigReader _channelsConfigReader;
        private readonly RotationModes _rotationMode;
        /// <summary>
        /// Starts false; only SetHasMainSoundStream changes it.
        /// </summary>
        private bool _hasMainSoundStream;

        public override RotationModes MainStreamRotationMode
        {
            get { return _rotationMode; }
        }

        public override RotationModes AltStreamRotationMode
        {
            get { return _rotationMode; }
        }

        /// <summary>
        /// Параметры окна с видеороликом основного потока.
        /// </summary>
        /// <param name="channelsConfigReader">Конфиг каналов</param>
        /// <param name="rotationMode">Режим поворота изображения</param>
        public MainConfiguratorRtViewerInitParams(IChannelsConfigReader channelsConfigReader, RotationModes rotationMode)
        {
            // Null is rejected here because AdditionalDecodingInfo reads the reader on every
            // access.
            if (channelsConfigReader == null) 
                throw new ArgumentNullException(@"channelsConfigReader");

            _channelsConfigReader = channelsConfigReader;
            _rotationMode = rotationMode;
        }

        public override PreferableStreamTypes PreferableStreamType
        {
            get { return PreferableStreamTypes.MainStream; }
        }

        public override bool IsRealTimeDisabled
        {
            get { return false; }
        }

        public override bool HasMainSoundStream
        {
            get { return _hasMainSoundStream; }
        }

        public override bool IsSoundReceivingEnabled
        {
            get { return _hasMainSoundStream; }
        }

        public override bool IsPreviewImagesEnabled
        {
            get { return false; }
        }

        public override bool HasAlternativeSoundStream
        {
            get { return false; }
        }

        public override bool UseAlternativeStream
        {
            get { return false; }
        }

        public override AdditionalDecodingInfo AdditionalDecodingInfo
        {
            get
            {
                // Gives Empty when no channels config exists or the inherited ChannelId is not
                // found in it; otherwise the decoding info comes from that channel's definition.
                if (!_channelsConfigReader.ConfigExists) 
                    return AdditionalDecodingInfo.Empty;

                var camConfig = _channelsConfigReader.FindChannelConfig(ChannelId);
                return camConfig == null ? AdditionalDecodingInfo.Empty : camConfig.ChDef.GetAdditionalDecodingInfo();
            }
        }

        public override ViewerTitleParametersBase ViewerTitleParameters
        {
            get
            {
                // A new object is built on each read. The caption parameters are assigned after
                // the info type, and the result has the same settings as the alternative stream
                // viewer's title.
                var realViewerTitleInfoType = new RealViewerTitleParameters();
                realViewerTitleInfoType.SetViewerTitleInfoType(ViewerTitleInfoType.CurrentDate | ViewerTitleInfoType.CurrentTime);
                realViewerTitleInfoType.CaptionParameters = new CaptionParameters { CaptionFontSize = 9 };
                return realViewerTitleInfoType;
            }
        }

        /// <summary>
        /// Включить возможность приема основного аудиопотока (по умолчанию выключен)
        /// </summary>
        /// <param name="mode">вкл/выкл</param>
        public void SetHasMainSoundStream(bool mode)
        {
            _hasMainSoundStream = mode;
        }
    }
}
