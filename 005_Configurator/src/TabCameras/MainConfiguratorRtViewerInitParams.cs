/*
 * Describes how a configurator real-time viewer shows a channel's main stream. It prefers the main
 * stream, never uses the alternative one, keeps real time on and turns preview images off. It
 * receives sound only from the main stream, and only after SetHasMainSoundStream(true). Both
 * rotation properties report the constructor's mode, and additional decoding info is looked up
 * from the channel config through the reader.
 */
namespace Configurator.TabCameras
{
    using System;
    using Gardalor;
    using Gardalor.Config;
    using Gardalor.DecodingProviding;
    using Gardalor.GUI;

    internal class MainConfiguratorRtViewerInitParams : RtViewerInitParams
    {
        private readonly IChannelsConfigReader _channelsConfigReader;
        private readonly RotationModes _rotationMode;

        /// <summary>
        /// False until SetHasMainSoundStream sets it; it drives both HasMainSoundStream and
        /// IsSoundReceivingEnabled.
        /// </summary>
        private bool _hasMainSoundStream;

        public override RotationModes MainStreamRotationMode => _rotationMode;

        public override RotationModes AltStreamRotationMode => _rotationMode;

        public MainConfiguratorRtViewerInitParams(IChannelsConfigReader channelsConfigReader, RotationModes rotationMode)
        {
            if (channelsConfigReader == null)
            {
                // A null reader is rejected at once, since AdditionalDecodingInfo reads through it
                // on every access.
                throw new ArgumentNullException(nameof(channelsConfigReader));
            }

            _channelsConfigReader = channelsConfigReader;
            _rotationMode = rotationMode;
            VideoViewerInitParamsDependencyInjector.Instance.InjectDependencies(this);
        }

        public override PreferableStreamTypes PreferableStreamType => PreferableStreamTypes.Main;

        public override bool IsRealTimeDisabled => false;

        public override bool HasMainSoundStream => _hasMainSoundStream;

        public override bool IsSoundReceivingEnabled => _hasMainSoundStream;

        public override bool IsPreviewImagesEnabled => false;

        public override bool HasAlternativeSoundStream => false;

        public override bool UseAlternativeStream => false;

        public override AdditionalDecodingInfo AdditionalDecodingInfo {
            get {
                // Returns AdditionalDecodingInfo.Empty when there is no config or no entry for
                // ChannelId; otherwise it asks the channel definition for its info.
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

        public override IViewerTitleParameters ViewerTitleParameters {
            get {
                // A fresh object is built on each read: the alternative-state message is
                // activated, then a 9-point caption is attached.
                ViewerTitleParameters viewerTitleParameters = new ViewerTitleParameters();   
                
                viewerTitleParameters.ActivateInfoType(ViewerTitleInfoType.MessAboutStateDisableAlternative);
                viewerTitleParameters.CaptionParameters = new CaptionParameters() {
                    CaptionFontSize = 9,
                };
                
                return viewerTitleParameters;
            }
        }

        public void SetHasMainSoundStream(bool mode)
        {
            _hasMainSoundStream = mode;
        }
    }
}
