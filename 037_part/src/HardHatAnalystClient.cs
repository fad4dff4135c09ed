/*
 * Lets the host edit per-channel detector settings in a modal dialog, and reports that the client
 * needs no frame decoding and defines no zones. SetSettings gives the dialog a new
 * ChannelSpecificSettings built from the stored one, or defaults when none is stored. Only a true
 * dialog result yields a new PluginSettings, which keeps the general settings and takes the
 * window's CopySettings. Any other result returns the original settings object unchanged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Gardalor;
using Gardalor.Analysis;
using HardHatDetection.Common;

[Gardalor.PluginHasRequiredSettings]
[Gardalor.PluginHasSettings]
[Gardalor.PluginGUILocalizedName("Plugins.HardHatDetection.DetectorTitle")]
[Guid("AC4507D5-3F91-43B2-BD43-7832E7A984AD")]
internal sealed class HardHatAnalystClient : IVideoAnalystClient
{
    #region IAnalystClient 
    public PluginSettings SetSettings(Guid channel, ISettingsHost settingsHost, PluginSettings settings, object decodingService)
    {
        var csSettings = (ChannelSpecificSettings)settings.channelSpecificSettings;
        ChannelSpecificSettings channelSpecificSettings = csSettings == null
            ? ChannelSpecificSettings.GetDefaultSettings()
            : new ChannelSpecificSettings(csSettings);

        var hardHatSettingsWindow = new HardHatSettingsWindow(channel, channelSpecificSettings, settingsHost);
        var dialogResult = hardHatSettingsWindow.ShowDialog();
        // ShowDialog returns a nullable bool, and null is handled like Cancel.
        if (dialogResult ?? false)
        {
            return new PluginSettings
            {
                generalSettings = settings.generalSettings,
                channelSpecificSettings = hardHatSettingsWindow.CopySettings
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
    #endregion
}
