/*
 * Describes how a configurator real-time viewer shows a channel's alternative stream. It prefers
 * and uses the alt stream, keeps real time on and turns preview images off. It takes sound only
 * from the alt stream, and only after SetHasAltSoundStream(true) has been called. Both stream
 * rotation properties report the one mode given to the constructor, and additional decoding info
 * is looked up from the channel config through the reader.
 */
namespace Configurator.TabCameras
{
    using System;
    using Gardalor;
    using Gardalor.Config;
    using Gardalor.DecodingProviding;
    using Gardalor.GUI;

    internal class AltConfiguratorRtViewerInitParams : RtViewerInitParams
    {
        /// <summary>
        /// Defaults to false, so HasAlternativeSoundStream and IsSoundReceivingEnabled both stay
        /// false until SetHasAltSoundStream(true) is called.
        /// </summary>
        private bool _hasAltSoundStream;

        private readonly IChannelsConfigReader _channelsConfigReader;
        private readonly RotationModes _rotationMode;

        public override RotationModes MainStreamRotationMode => _rotationMode;

        public override RotationModes AltStreamRotationMode => _rotationMode;

        public AltConfiguratorRtViewerInitParams(IChannelsConfigReader channelsConfigReader, RotationModes rotationMode)
        {
            // A null reader is rejected at once, because AdditionalDecodingInfo reads through it
            // on every access.
            if (channelsConfigReader == null)
            {
                throw new ArgumentNullException(nameof(channelsConfigReader));
            }

            _channelsConfigReader = channelsConfigReader;
            _rotationMode = rotationMode;
            // Done last in the constructor, once the reader and rotation mode are stored.
            VideoViewerInitParamsDependencyInjector.Instance.InjectDependencies(this);
        }

        public override bool IsRealTimeDisabled => false;

        public override PreferableStreamTypes PreferableStreamType => PreferableStreamTypes.Alt;

        public override IViewerTitleParameters ViewerTitleParameters
        {
            get
            {
                // A new object is built on every read, with a 9-point caption and the
                // alternative-state message activated.
                ViewerTitleParameters viewerTitleParameters = new ViewerTitleParameters() {
                    CaptionParameters = new CaptionParameters() {
                        CaptionFontSize = 9,
                    }
                };

                viewerTitleParameters.ActivateInfoType(ViewerTitleInfoType.MessAboutStateDisableAlternative);

                return viewerTitleParameters;
            }
        }

        public override bool IsPreviewImagesEnabled => false;

        public override bool HasMainSoundStream => false;

        public override bool HasAlternativeSoundStream => _hasAltSoundStream;

        public override bool IsSoundReceivingEnabled => _hasAltSoundStream;

        public override bool UseAlternativeStream => true;

        public override AdditionalDecodingInfo AdditionalDecodingInfo
        {
            get
            {
                // Falls back to AdditionalDecodingInfo.Empty when no channels config exists or
                // ChannelId has no entry, so callers get a value in both cases.
                if (!_channelsConfigReader.ConfigExists)
                {
                    return AdditionalDecodingInfo.Empty;
                }

                ChannelFullConfig chCf = _channelsConfigReader.FindChannelConfig(ChannelId);

                if (chCf == null)
                {
                    return AdditionalDecodingInfo.Empty;
                }

                return chCf.ChDef.GetAdditionalDecodingInfo();
            }
        }

        public void SetHasAltSoundStream(bool mode)
        {
            _hasAltSoundStream = mode;
        }
    }
}
