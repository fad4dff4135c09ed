using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using Gardalor;
using Gardalor.Analysis;
using PeopleCounting3D.Client.GUI;
using PeopleCounting3D.Common;

namespace PeopleCounting3D.Client
{
    /// <summary>
    /// The 3D people counter's settings in the configurator: its settings window for a channel. It bears the
    /// analyst's id, which is how the configurator finds it for the analyst's channels.
    /// </summary>
    [PluginHasSettings]
    [PluginGUIName("Plugins.PeopleCounting3D.Pc3DPerseePluginName")]
    [Guid("19E81851-F745-4F71-AE70-1D4B7BC3900B")]
    internal sealed class PeopleCounting3DAnalystClient : IVideoAnalystClient
    {
        /// <summary>
        /// Opens the settings window (a new channel starts with a line across the middle, people from 1.5 m, no zone
        /// and no resets); the window's settings on OK, those given on cancel.
        /// </summary>
        public PluginSettings SetSettings(Guid channel, ISettingsHost settingsHost, PluginSettings settings, object decodingService)
        {
            var channelSettings = settings.channelSpecificSettings as ChannelSpecificSettings
                ?? new ChannelSpecificSettings(1500, new Point(0.1, 0.5), new Point(0.9, 0.5), null);
            var generalSettings = settings.generalSettings as GeneralSettings
                ?? new GeneralSettings(DateTime.UtcNow.Date, new CounterResetPeriod(CounterResetPeriodType.Daily), false);

            var window = new SettingsWindow(channel, channelSettings, generalSettings);
            if (window.ShowDialog() ?? false)
            {
                return new PluginSettings
                {
                    channelSpecificSettings = window.GetChannelSettings(),
                    generalSettings = window.GetGeneralSettings()
                };
            }
            return settings;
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

    /// <summary>The 3D people counter's client half: registers its settings for the configurator and the client.</summary>
    [Guid("4C8B1E07-3A5D-4F92-8E6B-2D7A9C1F5E38")]
    internal sealed class PeopleCounting3DClientPlugin : IPlugin
    {
        public Guid Id => new Guid("4C8B1E07-3A5D-4F92-8E6B-2D7A9C1F5E38");
        public string Name => "PeopleCounting3D.Client";
        public string Manufacturer => "Example Vendor Co.";

        public void Initialize(IPluginHost host)
        {
            host.RegisterAnalystClient(typeof(PeopleCounting3DAnalystClient));
        }
    }
}
