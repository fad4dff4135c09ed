using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ActivityMonitoring.Client.GUI;
using ActivityMonitoring.Common;
using Gardalor;
using Gardalor.Analysis;

namespace ActivityMonitoring.Client
{
    /// <summary>
    /// The activity analyst's settings in the configurator: the dialog of its zones over the channel's live video. It bears
    /// the analyst's id, which is how the configurator finds it for the analyst's channels.
    /// </summary>
    [PluginHasSettings]
    [PluginGUILocalizedName("Plugins.ActivityMonitoring.PluginName")]
    [Guid("C1E048A3-362B-4902-B588-51EA50A4B497")]
    public class ActivityMonitoringAnalystClient : IVideoAnalystClient
    {
        /// <summary>
        /// Opens the dialog over a copy of the channel's settings (one zone over the whole picture when it has none); the
        /// edited settings on OK, those given on cancel.
        /// </summary>
        public PluginSettings SetSettings(Guid channel, ISettingsHost settingsHost, PluginSettings settings, object decodingService)
        {
            var viewModel = new AnalystSettingsViewModel(settings.channelSpecificSettings as ActivityMonitoringSettings, channel);
            var window = new AnalystSettingsWindow(viewModel);
            if (window.ShowDialog() != true)
                return settings;
            return new PluginSettings { channelSpecificSettings = viewModel.GetSettings(), generalSettings = settings.generalSettings };
        }

        public bool NeedFrameDecodingService()
        {
            return false;
        }

        /// <summary>The zones of the settings, as the scenarios offer them (as the analyst names them).</summary>
        public List<VideoAnalystZone> GetZones(object channelSpecificSettings)
        {
            var settings = channelSpecificSettings as ActivityMonitoringSettings;
            return settings == null ? new List<VideoAnalystZone>()
                : settings.MonitoringZones.Select(zone => new VideoAnalystZone(zone.Id, zone.Name)).ToList();
        }
    }
}
