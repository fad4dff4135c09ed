/*
 * Holds group-level archive thinning choices for a set of SecChannel objects. The setters only
 * store values; nothing reaches the channels until ApplyTextSettings runs, which
 * MultiChannelArchiveSettings calls from its own ApplyTextSettings and its IsArchiveActive setter.
 * Null fields are skipped. For the deepness limits, -1 clears the stored value without writing
 * anything. Layer flags force a layer off on every channel, or enable it per channel and copy the
 * non-null values held in Layer1Settings or Layer2Settings.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;
using Configurator.TabCameras.CommonConfigLogic;
using Configurator.TabCameras.TabArchive;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
    internal class MultiChannelArchiveThinningSettings: IChannelArchiveThinningSettings
    {
        private readonly IOneChannelArchiveFeatures _oneChannelFeatures;

        /// <summary>
        /// Null leaves each channel's layer flag unchanged when ApplyTextSettings runs.
        /// </summary>
        private bool? _isLayer1Active;

        private bool? _isLayer2Active;

        /// <summary>
        /// Besides null, -1 is treated as a request to clear the stored value by the apply methods
        /// below.
        /// </summary>
        private double? _archiveMinDeepnessInDays;

        private double? _archiveMaxDeepnessInDays;

        public IArchiveLayerThinningSettings Layer1Settings { get; }

        public IArchiveLayerThinningSettings Layer2Settings { get; }

        public List<SecChannel> SecChannels { get; }

        public MultiChannelArchiveThinningSettings(List<SecChannel> secChannels, IOneChannelArchiveFeatures oneChannelArchiveFeatures)
        {
            _oneChannelFeatures = oneChannelArchiveFeatures;
            SecChannels = secChannels;
            _archiveMinDeepnessInDays = null;
            _archiveMaxDeepnessInDays = null;
            _isLayer1Active = null;
            _isLayer2Active = null;
            Layer1Settings = new ArchiveThinningLayerSettingsVm();
            Layer2Settings = new ArchiveThinningLayerSettingsVm();
        }

        public bool? IsLayer1Active
        {
            get { return _isLayer1Active; }
            set
            {
                // Only stored; the layer flags and layer values reach the channels in
                // ApplyTextSettings.
                _isLayer1Active = value;
            }
        }

        public bool? IsLayer2Active
        {
            get { return _isLayer2Active; }
            set
            {
                _isLayer2Active = value;
            }
        }

        public double? ArchiveMinDeepnessInDays
        {
            get { return _archiveMinDeepnessInDays; }
            set { _archiveMinDeepnessInDays = value; }
        }

        public double? ArchiveMaxDeepnessInDays
        {
            get { return _archiveMaxDeepnessInDays; }
            set { _archiveMaxDeepnessInDays = value; }
        }

        /// <summary>
        /// Applies the deepness limits first, then the layer flags together with each layer's
        /// MaxDeepnessInDays and RequiredFps.
        /// </summary>
        public void ApplyTextSettings()
        {
            ApplyArchiveMinDeepnessInDaysSettings();
            ApplyArchiveMaxDeepnessInDaysSettings();
            ApplyLayer1EnabledSettings();
            ApplyLayer2EnabledSettings();
        }

        public void ApplyArchiveMinDeepnessInDaysSettings()
        {
            if (_archiveMinDeepnessInDays == null)
            {
                return;
            }

            // -1 resets the stored value to null and writes nothing. After one ApplyTextSettings
            // the getter returns null, and later calls skip this step.
            if (_archiveMinDeepnessInDays == -1)
            {
                _archiveMinDeepnessInDays = null;
                return;
            }

            foreach (var ch in SecChannels)
            {
                // Channels whose archive is not enabled and active keep their own limit.
                if (_oneChannelFeatures.IsArchiveEnabledAndActive(ch))
                {
                    ch.ArchiveMinDeepnessInDays = _archiveMinDeepnessInDays.Value;
                }
            }
        }

        public void ApplyArchiveMaxDeepnessInDaysSettings()
        {
            if (_archiveMaxDeepnessInDays == null)
            {
                return;
            }

            if (_archiveMaxDeepnessInDays == -1)
            {
                _archiveMaxDeepnessInDays = null;
                return;
            }

            foreach (var ch in SecChannels)
            {
                if (_oneChannelFeatures.IsArchiveEnabledAndActive(ch))
                {
                    ch.ArchiveMaxDeepnessInDays = _archiveMaxDeepnessInDays.Value;
                }
            }
        }

        public void ApplyLayer1EnabledSettings()
        {
            if (_isLayer1Active == null)
            {
                return;
            }

            foreach (var ch in SecChannels)
            {
                // False disables layer 1 on every channel; true enables it only where
                // IsArchiveEnabledAndActive holds.
                if (!_isLayer1Active.Value)
                {
                    ch.ArchiveThinningSettings.Layer1.LayerEnabled = false;
                }
                else
                {
                    var isArchiveAndLayer1Active = _oneChannelFeatures.IsArchiveEnabledAndActive(ch);
                    ch.ArchiveThinningSettings.Layer1.LayerEnabled = isArchiveAndLayer1Active;

                    if (Layer1Settings != null)
                    {
                        // Layer values go only to channels where the layer was just enabled, and
                        // only those set in Layer1Settings. A null MaxDeepnessInDays or
                        // RequiredFps leaves the channel's own value.
                        if (isArchiveAndLayer1Active)
                        {
                            if (Layer1Settings.NullableMaxDeepnessInDays != null)
                                ch.ArchiveThinningSettings.Layer1.MaxDeepnessInDays = Layer1Settings.NullableMaxDeepnessInDays.Value;

                            if (Layer1Settings.NullableRequiredFps != null)
                                ch.ArchiveThinningSettings.Layer1.RequiredFps = Layer1Settings.NullableRequiredFps.Value;
                        }
                    }
                }
            }
        }

        public void ApplyLayer2EnabledSettings()
        {
            if (_isLayer2Active == null)
            {
                return;
            }

            foreach (var ch in SecChannels)
            {
                if (!_isLayer2Active.Value)
                {
                    ch.ArchiveThinningSettings.Layer2.LayerEnabled = false;
                }
                else
                {
                    // Layer 2 uses its own check, IsLayer2ForThinningEnabled, instead of the
                    // archive check used for layer 1.
                    var isArchiveAndLayer2Active = _oneChannelFeatures.IsLayer2ForThinningEnabled(ch);
                    ch.ArchiveThinningSettings.Layer2.LayerEnabled = isArchiveAndLayer2Active;

                    if (Layer2Settings != null)
                    {
                        if (isArchiveAndLayer2Active)
                        {
                            if (Layer2Settings.NullableMaxDeepnessInDays != null)
                                ch.ArchiveThinningSettings.Layer2.MaxDeepnessInDays = Layer2Settings.NullableMaxDeepnessInDays.Value;

                            if (Layer2Settings.NullableRequiredFps != null)
                                ch.ArchiveThinningSettings.Layer2.RequiredFps = Layer2Settings.NullableRequiredFps.Value;
                        }    
                    }
                    
                }
            }
        }

        public int GetCountOfChannelsWithArchiveThinningIsActive()
        {
            // Counts channels with ArchiveEnabled; no thinning flag is read.
            return SecChannels.Count(secChannel => secChannel.ArchiveEnabled);
        }

        public bool IsArchivingStreamMjpeg()
        {
            return false;
        }

    }
}
