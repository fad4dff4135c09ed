/*
 * Adapts one channel's archive thinning settings. The layer on/off flags and the overall minimum
 * and maximum archive depth are forwarded to the SecChannel directly. Each of the two thinning
 * layers is also mirrored into an ArchiveThinningLayerSettingsVm built once in the constructor
 * from the channel's current values. When a view model raises SettingsChanged, the matching
 * handler copies its values back into that layer of the channel. Because every write reaches the
 * channel at once, the Apply... methods have nothing left to do for a single channel.
 */
namespace Configurator.TabCameras.CommonConfigLogic
{
    using Gardalor.Config;

    using Configurator.TabCameras.TabArchive;

    internal class ChannelArchiveThinningSettings : IChannelArchiveThinningSettings
    {
        public ChannelArchiveThinningSettings(SecChannel secChannel)
        {
            this.SecChannel = secChannel;
            // The view model is a snapshot taken here; later changes made to the channel through
            // IsLayer1Active are not pushed into it.
            this.Layer1Settings = new ArchiveThinningLayerSettingsVm
                                  {
                                      LayerEnabled = this.SecChannel.ArchiveThinningSettings.Layer1.LayerEnabled,
                                      NullableMaxDeepnessInDays =
                                          this.SecChannel.ArchiveThinningSettings.Layer1.MaxDeepnessInDays,
                                      NullableRequiredFps =
                                          this.SecChannel.ArchiveThinningSettings.Layer1.RequiredFps
                                  };
            // The handler is subscribed only after the object initializer has filled in the
            // starting values, so that filling never writes back into the channel.
            this.Layer1Settings.SettingsChanged += this.Layer1SettingsOnSettingsChanged;
            this.Layer2Settings = new ArchiveThinningLayerSettingsVm
                                  {
                                      LayerEnabled = this.SecChannel.ArchiveThinningSettings.Layer2.LayerEnabled,
                                      NullableMaxDeepnessInDays =
                                          this.SecChannel.ArchiveThinningSettings.Layer2.MaxDeepnessInDays,
                                      NullableRequiredFps =
                                          this.SecChannel.ArchiveThinningSettings.Layer2.RequiredFps
                                  };
            this.Layer2Settings.SettingsChanged += this.Layer2SettingsOnSettingsChanged;
        }

        public SecChannel SecChannel { get; }
        
        /// <summary>
        /// Writes the same LayerEnabled field that Layer1SettingsOnSettingsChanged writes, so
        /// whichever of the two runs last decides the stored value.
        /// </summary>
        public bool? IsLayer1Active
        {
            get
            {
                return this.SecChannel.ArchiveThinningSettings.Layer1.LayerEnabled;
            }
            set
            {
                this.SecChannel.ArchiveThinningSettings.Layer1.LayerEnabled = value.GetValueOrDefault();
            }
        }

        public bool? IsLayer2Active
        {
            get
            {
                return this.SecChannel.ArchiveThinningSettings.Layer2.LayerEnabled;
            }
            set
            {
                this.SecChannel.ArchiveThinningSettings.Layer2.LayerEnabled = value.GetValueOrDefault();
            }
        }

        public double? ArchiveMinDeepnessInDays
        {
            get
            {
                return this.SecChannel.ArchiveMinDeepnessInDays;
            }
            set
            {
                // Null is stored as 0, and the same holds for ArchiveMaxDeepnessInDays below.
                this.SecChannel.ArchiveMinDeepnessInDays = value.GetValueOrDefault();
            }
        }

        public double? ArchiveMaxDeepnessInDays
        {
            get
            {
                return this.SecChannel.ArchiveMaxDeepnessInDays;
            }
            set
            {
                this.SecChannel.ArchiveMaxDeepnessInDays = value.GetValueOrDefault();
            }
        }

        public IArchiveLayerThinningSettings Layer1Settings { get; }

        public IArchiveLayerThinningSettings Layer2Settings { get; }

        public bool IsArchivingStreamMjpeg()
        {
            return this.SecChannel.IsArchivingStreamMjpeg();
        }

        // One channel's values are written to it as they are set: there is nothing left to apply.
        public void ApplyTextSettings()
        {
        }

        public void ApplyArchiveMinDeepnessInDaysSettings()
        {
        }

        public void ApplyArchiveMaxDeepnessInDaysSettings()
        {
        }

        public void ApplyLayer1EnabledSettings()
        {
        }

        public void ApplyLayer2EnabledSettings()
        {
        }

        /// <summary>
        /// Returns 1 whenever the channel's archive is on, without looking at whether either
        /// thinning layer is enabled.
        /// </summary>
        public int GetCountOfChannelsWithArchiveThinningIsActive()
        {
            return this.SecChannel.ArchiveEnabled ? 1 : 0;
        }
        
        /// <summary>
        /// Copies view-model values back into layer 1. LayerEnabled is always written, while depth
        /// and fps are written only when they hold a value, so clearing one of them keeps the last
        /// stored number. Example: MaxDeepnessInDays 7 with RequiredFps null sets the depth to 7
        /// and leaves the fps as it was.
        /// </summary>
        private void Layer1SettingsOnSettingsChanged()
        {
            SecChannel.ArchiveThinningSettings.Layer1.LayerEnabled = this.Layer1Settings.LayerEnabled;
            // Comparing with default(double?) is a null check.
            if (this.Layer1Settings.NullableMaxDeepnessInDays != default(double?))
            {
                SecChannel.ArchiveThinningSettings.Layer1.MaxDeepnessInDays =
                    this.Layer1Settings.NullableMaxDeepnessInDays.Value;
            }

            if (this.Layer1Settings.NullableRequiredFps != default(double?))
            {
                this.SecChannel.ArchiveThinningSettings.Layer1.RequiredFps = Layer1Settings.NullableRequiredFps.Value;
            }
        }

        /// <summary>
        /// Follows the same rules as the layer 1 handler, applied to layer 2 of the channel.
        /// </summary>
        private void Layer2SettingsOnSettingsChanged()
        {
            this.SecChannel.ArchiveThinningSettings.Layer2.LayerEnabled = this.Layer2Settings.LayerEnabled;
            if (this.Layer2Settings.NullableMaxDeepnessInDays != default(double?))
            {
                this.SecChannel.ArchiveThinningSettings.Layer2.MaxDeepnessInDays =
                    this.Layer2Settings.NullableMaxDeepnessInDays.Value;
            }

            if (this.Layer2Settings.NullableRequiredFps != default(double?))
            {
                this.SecChannel.ArchiveThinningSettings.Layer2.RequiredFps = this.Layer2Settings.NullableRequiredFps.Value;
            }
        }
    }
}
