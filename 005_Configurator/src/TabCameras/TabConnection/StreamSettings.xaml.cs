/*
 * Code-behind for the stream settings view, which opens modal editors for the main and alternative
 * stream video options. It keeps the StreamSettingsVm taken from its DataContext. It uses the
 * channel connection settings exposed by that view model to fill a StreamVideoOptions editor with
 * resolutions, profiles and registration data for the device type and chosen stream format. The
 * two handlers share the same steps and differ only in the main flag, the stream type and which
 * stream settings object they pass. After the dialog closes, both tell the view model the options
 * may have changed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.IpDevices.Registration;
using Gardalor.IpDevices.Util;
using GUISDK.Controls;

namespace Configurator.TabCameras.TabConnection
{
    public partial class StreamSettings
    {
        /// <summary>
        /// Null until the DataContext is set to a StreamSettingsVm; the click handlers do nothing
        /// while it is null.
        /// </summary>
        private StreamSettingsVm _streamSettingsVm;

        public StreamSettings()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // A DataContext that is not a StreamSettingsVm, including null, is ignored, and the
            // previously captured view model is kept.
            var viewModel = args.NewValue as StreamSettingsVm;
            if (viewModel != null)
            {
                _streamSettingsVm = viewModel;
            }
        }

        private void OpenMainStreamVideoOptions(object sender, RoutedEventArgs routedEventArgs)
        {
            if (_streamSettingsVm == null)
            {
                return;
            }
            var resolutionsList = GetResolutionsList();

            var channelSettingsEditor = new StreamVideoOptions();
            var channelConnectionSettings = _streamSettingsVm.ChannelConnectionSettings;
            var brandName = _streamSettingsVm.BrandName;
            // The true argument marks this editor as the main-stream one; the alternative handler
            // passes false.
            channelSettingsEditor.Initialize(channelConnectionSettings, true, resolutionsList,
                brandName);
            channelSettingsEditor.UpdateProfiles(channelConnectionSettings, StreamTypes.Main);
            var parameters = channelConnectionSettings.MainStreamSettings;
            // A registration entry is looked up only when a format is set; NotSelected passes null to
            // UpdateBindings instead.
            if (parameters.StreamFormat != VideoStreamFormats.NotSelected)
            {
                // The registration lookup is keyed first by the channel's device type id and then
                // by the selected stream format.
                MediaStream_RegInfo regInfo = CameraServiceFactory.GetInstance().RtfrReferences[channelConnectionSettings.ChannelGeneralSettings.DevTypeId][parameters.StreamFormat];
                channelSettingsEditor.UpdateBindings(regInfo, channelConnectionSettings.MainStreamSettings);
            }
            else
            {
                channelSettingsEditor.UpdateBindings(null, channelConnectionSettings.MainStreamSettings);
            }
            var window = new McStyledWindow
            {
                Title = Localization.Strings.Configurator.ChannelSettingsEditor.VideoStreamAddionalOptions,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                Content = channelSettingsEditor
            };
            // If finding the active window throws, the exception is swallowed and the dialog opens
            // without an owner, still centered on screen.
            try
            {
                var activeWindow = GUIcommon.FindActiveWindow();
                window.Owner = activeWindow;
            }
            catch (Exception)
            {
            }

            window.ShowDialog();
            // Runs after ShowDialog returns, however the dialog was closed, so the view model is
            // notified even when nothing was edited.
            _streamSettingsVm.StreamVideoOptionsSettingsChanged();
        }

        /// <summary>
        /// Same steps as OpenMainStreamVideoOptions, applied to AlternativeStreamSettings with the
        /// Alternative profile type.
        /// </summary>
        private void OpenAltStreamVideoOptions(object sender, RoutedEventArgs routedEventArgs)
        {
            if (_streamSettingsVm == null)
            {
                return;
            }
            var resolutionsList = GetResolutionsList();

            var channelSettingsEditor = new StreamVideoOptions();
            var channelConnectionSettings = _streamSettingsVm.ChannelConnectionSettings;
            var brandName = _streamSettingsVm.BrandName;
            channelSettingsEditor.Initialize(channelConnectionSettings, false, resolutionsList,
                brandName);
            channelSettingsEditor.UpdateProfiles(channelConnectionSettings, StreamTypes.Alternative);
            var parameters = channelConnectionSettings.AlternativeStreamSettings;
            if (parameters.StreamFormat != VideoStreamFormats.NotSelected)
            {
                MediaStream_RegInfo regInfo = CameraServiceFactory.GetInstance().RtfrReferences[channelConnectionSettings.ChannelGeneralSettings.DevTypeId][parameters.StreamFormat];
                channelSettingsEditor.UpdateBindings(regInfo, channelConnectionSettings.AlternativeStreamSettings);
            }
            else
            {
                channelSettingsEditor.UpdateBindings(null, channelConnectionSettings.AlternativeStreamSettings);
            }
            var window = new McStyledWindow
            {
                Title = Localization.Strings.Configurator.ChannelSettingsEditor.VideoStreamAddionalOptions,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                Content = channelSettingsEditor
            };
            try
            {
                var activeWindow = GUIcommon.FindActiveWindow();
                window.Owner = activeWindow;
            }
            catch (Exception)
            {
            }

            window.ShowDialog();
            _streamSettingsVm.StreamVideoOptionsSettingsChanged();
        }

        /// <summary>
        /// Returns a new list either way, so the editor never holds the per-model list stored in
        /// CameraServiceFactory. When there is no entry for the device type, it falls back to every
        /// VideoResolutions value, parsed from its enum name by Resolution.FromString.
        /// </summary>
        private List<Resolution> GetResolutionsList()
        {
            List<Resolution> result;
            if (
                CameraServiceFactory.GetInstance().AllResolutionsForModels.TryGetValue(_streamSettingsVm.ChannelConnectionSettings.ChannelGeneralSettings.DevTypeId, out List<Resolution> resolutinsList))
            {
                result = new List<Resolution>(resolutinsList);
            }
            else
            {
                result = new List<Resolution>();
                foreach (VideoResolutions value in typeof(VideoResolutions).GetEnumValues())
                {
                    var resolution = Resolution.FromString(value.ToString());
                    result.Add(resolution);
                }
            }
            return result;
        }
    }
}
