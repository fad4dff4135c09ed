/*
 * Client-side entry point for the AutoMarshal plugin. It shows a modal editor for general and
 * per-channel settings and returns either the edited or the original settings. It also builds the
 * scheduled-report settings control, wiring a view model to a car context. The zone and
 * decoding-service members report no zones and no need for decoding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.ScheduledReports;
using AutoVPRSPlugin;
using PlateRecognition.Client.Common;
using PlateRecognition.Client.Configurator.ScheduledReports;
using PlateRecognition.Commands;
using PlateRecognition.Common;
using PlateRecognition.Common.Settings.AutoMarshal;
using ChannelSettings = PlateRecognition.Common.Settings.AutoMarshal.AutoMarshalChannelSettings;
using GeneralSettings = PlateRecognition.Common.Settings.AutoMarshal.AutoMarshalGeneralSettings;

namespace PlateRecognition.Client.Configurator.AutoMarshalSettingsEditor
{
    [PluginHasSettings]
    [Guid("5E779E1C-6AC9-4561-A004-1F4B11760B31")]
    [PluginGUILocalizedName("AutoVPRSPlugin.AutomarshalFullPluginName")]
    class AutoMarshalClient : Gardalor.Analysis.IVideoAnalystClient, IScheduledReportSettingsControlCreator
    {
        public PluginSettings SetSettings(Guid channel, ISettingsHost settingsHost, PluginSettings settings,
            object decodingService)
        {
            var dataContext = new SettingsEditorDataContext();

            // With no channel settings, or a channel object of another type, the data context keeps
            // the default it created.
            dataContext.ChannelSettings = settings.channelSpecificSettings as ChannelSettings ?? dataContext.ChannelSettings;

            if (settings.generalSettings != null)
            {
                // Null general settings keep the data context's default. A non-null object of
                // another type is replaced with a fresh default.
                dataContext.GeneralSettings = settings.generalSettings as GeneralSettings ?? new GeneralSettings();
            }

            var window = new AutoMarshalSettingsEditor(dataContext, settingsHost);
            // The editor is owned by the currently active window, or by none when there is no
            // application.
            window.Owner = System.Windows.Application.Current?.Windows.OfType<System.Windows.Window>()
                .SingleOrDefault(x => x.IsActive);
            // Initialize is called before ShowDialog, so the window is set up before it appears.
            window.Initialize();

            if (window.ShowDialog() == true)
            {
                return new PluginSettings()
                {
                    generalSettings = new GeneralSettings(window.Settings.GeneralSettings),
                    channelSpecificSettings = new ChannelSettings(window.Settings.ChannelSettings),
                };
            }
            // Cancelling or closing the dialog returns the caller's settings object unchanged.
            return settings;
        }

        public void SetMaxCount(int count, int type)
        {
        }

        public IScheduledReportSettingsControl CreateReportSettingsControl(IScheduledReportSettings reportSettings, IPluginClientToolSet pluginClientToolSet)
        {
            // Report settings of any other type fall back to the plate report defaults.
            var plateReportSettings = reportSettings as PlateScheduledReportSettings 
                                      ?? PlateScheduledReportSettings.GetDefaultSettings();

            var reportSettingsVm = new ScheduledReportSettingsEditorVm();
            var capability = new PlateScheduledReportCapability();
            var settingsControl = new ScheduledReportSettingsControl(reportSettingsVm, capability);
            // Guid.Empty makes the remote provider pick the first Calvara channel, or else the
            // first AutoMarshal channel.
            var carContext = CarContext.Create(pluginClientToolSet, Guid.Empty);
            reportSettingsVm.Initialize(carContext, plateReportSettings);
            settingsControl.DataContext = reportSettingsVm;
            return settingsControl;
        }

        public List<VideoAnalystZone> GetZones(object channelSpecificSettings)
        {
            return new List<VideoAnalystZone>();
        }

        public bool NeedFrameDecodingService()
        {
            return false;
        }
    }
}
