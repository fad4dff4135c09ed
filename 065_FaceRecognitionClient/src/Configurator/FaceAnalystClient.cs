using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Analysis;
using FaceRecognition.Settings;

namespace FaceRecognition.Client.Configurator
{
    /// <summary>
    /// The configurator's side of a face analyst: a channel's face settings, the defaults where the
    /// channel has none yet (the analyst reads ChannelSettings and GeneralSettings).
    /// </summary>
    internal abstract class FaceAnalystClient : IVideoAnalystClient
    {
        public PluginSettings SetSettings(Guid channel, ISettingsHost settingsHost, PluginSettings settings, object decodingService)
        {
            if (settings.channelSpecificSettings is ChannelSettings && settings.generalSettings is GeneralSettings)
            {
                return settings;
            }

            return new PluginSettings
            {
                channelSpecificSettings = settings.channelSpecificSettings as ChannelSettings ?? new ChannelSettings(),
                generalSettings = settings.generalSettings as GeneralSettings ?? new GeneralSettings(),
            };
        }

        public bool NeedFrameDecodingService()
        {
            return false;
        }

        public List<VideoAnalystZone> GetZones(object channelSpecificSettings)
        {
            return new List<VideoAnalystZone>();
        }
    }
}
