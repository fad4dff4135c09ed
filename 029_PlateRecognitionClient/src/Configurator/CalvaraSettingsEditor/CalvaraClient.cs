/*
 * Builds plugin settings through a modal editor and creates the scheduled report settings control
 * for plate recognition. SetSettings unpacks the host's PluginSettings into a Settings object,
 * using defaults where a part is missing or of another type. It then shows the editor owned by the
 * active window and, if the user confirms, returns new settings objects built from the edited
 * values. On any other result it returns the input unchanged. CreateReportSettingsControl binds a
 * fresh view model to the control after initializing it with a car context. This client reports no
 * zones and asks for no frame decoding service.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.ScheduledReports;
using AutoVPRSPlugin;
using PlateRecognition.Client.Common;
using PlateRecognition.Client.Configurator.ScheduledReports;
using CalvaraSettingsEditor = PlateRecognition.Client.Configurator.CalvaraSettingsEditor.CalvaraSettingsEditor;

namespace PlateRecognition.Client.Configurator.CalvaraSettingsEditor
{
    [PluginGUILocalizedName("AutoVPRSPlugin.CalvaraFullPluginName")]
    [PluginHasSettings]
    [Guid("b102c212-4e53-3ba0-83a3-e761274bcba9")]
    [PluginHasRequiredSettings]
    internal class CalvaraClient : IVideoAnalystClient, IScheduledReportSettingsControlCreator
    {
        public PluginSettings SetSettings(Guid channel, ISettingsHost settingsHost, PluginSettings settings, object decodingService)
        {
            Settings calvaraSettings = new Settings();

            // Channel settings start at the default so they are set even when the host passes
            // none.
            calvaraSettings.ChannelSettings = ChannelSettings.Default();
            if (settings.channelSpecificSettings != null)
            {
                // A non-null value of another type also falls back to the default rather than
                // failing the cast.
                calvaraSettings.ChannelSettings = settings.channelSpecificSettings as ChannelSettings ?? ChannelSettings.Default();
            }

            if (settings.generalSettings != null)
            {
                // When generalSettings is null, GeneralSettings keeps whatever the Settings
                // constructor gave it.
                calvaraSettings.GeneralSettings = settings.generalSettings as GeneralSettings ?? new GeneralSettings();
            }


            var calvaraSettingsEditor = new CalvaraSettingsEditor(calvaraSettings, settingsHost, channel);
            // Owner is null if there is no application or no active window, and SingleOrDefault
            // throws if more than one window reports IsActive.
            calvaraSettingsEditor.Owner = Application.Current?.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
            calvaraSettingsEditor.Initialize();
            var result = calvaraSettingsEditor.ShowDialog();
            // ShowDialog returns bool?, so only an explicit true counts as accepted; false or null
            // returns the original settings object.
            if (result.HasValue && result.Value)
            {
                var newCalvaraSettings = calvaraSettingsEditor.Settings;
                return new PluginSettings
                {
                    generalSettings = new GeneralSettings (newCalvaraSettings.GeneralSettings),
                    channelSpecificSettings = new ChannelSettings(newCalvaraSettings.ChannelSettings)
                };
            }

            return settings;
        }

        public IScheduledReportSettingsControl CreateReportSettingsControl(IScheduledReportSettings reportSettings, IPluginClientToolSet pluginClientToolSet)
        {
            // Null or a settings object of another report type is replaced by the default plate
            // report settings.
            var autoNumbersReportSettings = reportSettings as PlateScheduledReportSettings ?? PlateScheduledReportSettings.GetDefaultSettings();
            var vm = new ScheduledReportSettingsEditorVm();
            var scheduledReportSettingsControl = new ScheduledReportSettingsControl(vm, new PlateScheduledReportCapability());

            // Guid.Empty is passed as the channel because report settings are not tied to one
            // channel.
            var carContext = CarContext.Create(pluginClientToolSet, Guid.Empty);
            vm.Initialize(carContext, autoNumbersReportSettings);
            // The constructor already set this same view model as DataContext; it is assigned
            // again after Initialize.
            scheduledReportSettingsControl.DataContext = vm;
            return scheduledReportSettingsControl;
        }

        public System.Collections.Generic.List<VideoAnalystZone> GetZones(object channelSpecificSettings)
        {
            return new System.Collections.Generic.List<VideoAnalystZone>();
        }

        public bool NeedFrameDecodingService()
        {
            return false;
        }
    }
}
