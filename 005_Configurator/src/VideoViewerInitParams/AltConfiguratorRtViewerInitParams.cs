/*
 * Viewer settings for showing a channel's alternative stream in real time in the configurator. The
 * alternative stream is preferred and used, previews are off, and the title shows the current date
 * and time with caption font size 9. The one rotation mode given to the constructor is reported
 * for both streams. Alternative stream sound stays off until SetHasAltSoundStream(true) is called,
 * and that single flag drives both the sound stream and sound receiving properties.
 */
using System;
using Gardalor;
using Gardalor.Config;
using Gardalor.DecodingProviding;
using Gardalor.GUI;

namespace Configurator.VideoViewerInitParams
{
    /// <summary>
    /// Параметры окна с видеороликом доп. потока
    /// </summary>
    class AltConfiguratorRtViewerInitParams : RtViewerInitParams
    {
        /// <summary>
        /// Starts false; only SetHasAltSoundStream changes it.
        /// </summary>
        private bool _hasAltSoundStream;
        private readonly IChannelsConfigReader _channelsConfigReader;
        private readonly RotationModes _rotationMode;

        public override RotationModes MainStreamRotationMode
        {
            get { return _rotationMode; }
        }

        public override RotationModes AltStreamRotationMode
        {
            get { return _rotationMode; }
        }

        /// <summary>
        /// Параметры окна с видеороликом доп. потока.
        /// </summary>
        /// <param name="channelsConfigReader">Конфиг каналов</param>
        /// <param name="rotationMode">Режим поворота изображения</param>
        public AltConfiguratorRtViewerInitParams(IChannelsConfigReader channelsConfigReader, RotationModes rotationMode)
        {
            // The reader is required because AdditionalDecodingInfo queries it on every read.
            if (channelsConfigReader == null)
                throw new ArgumentNullException(@"channelsConfigReader");
            _channelsConfigReader = channelsConfigReader;
            _rotationMode = rotationMode;
        }

        public override bool IsRealTimeDisabled
        {
            get { return false; }
        }

        public override PreferableStreamTypes PreferableStreamType
        {
            get { return PreferableStreamTypes.AltStream; }
        }

        public override ViewerTitleParametersBase ViewerTitleParameters
        {
            // A new title parameters object is built on every read, so changes a caller makes to
            // one result do not carry over to the next.
            get
            {
                var realViewerTitleInfoType = new RealViewerTitleParameters
                {
                    CaptionParameters = new CaptionParameters { CaptionFontSize = 9 }
                };
                realViewerTitleInfoType.SetViewerTitleInfoType(ViewerTitleInfoType.CurrentDate | ViewerTitleInfoType.CurrentTime);
                return realViewerTitleInfoType;
            }
        }

        public override bool IsPreviewImagesEnabled
        {
            get { return false; }
        }

        public override bool HasMainSoundStream
        {
            get { return false; }
        }

        public override bool HasAlternativeSoundStream
        {
            get { return _hasAltSoundStream; }
        }

        public override bool IsSoundReceivingEnabled
        {
            get { return _hasAltSoundStream; }
        }

        public override bool UseAlternativeStream
        {
            get { return true; }
        }

        public override AdditionalDecodingInfo AdditionalDecodingInfo
        {
            get
            {
                // Returns Empty when no channels config exists or the inherited ChannelId is not
                // found in it; otherwise that channel's definition supplies the decoding info.
                if (!_channelsConfigReader.ConfigExists)
                    return AdditionalDecodingInfo.Empty;

                var camConfig = _channelsConfigReader.FindChannelConfig(ChannelId);
                return camConfig == null ? AdditionalDecodingInfo.Empty : camConfig.ChDef.GetAdditionalDecodingInfo();
            }
        }

        /// <summary>
        /// Включить возможность приема доп. аудиопотока (по умолчанию выключен)
        /// </summary>
        /// <param name="mode">вкл/выкл</param>
        public void SetHasAltSoundStream(bool mode)
        {
            _hasAltSoundStream = mode;
        }
    }
}
