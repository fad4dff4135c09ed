using System;
using System.Collections.Generic;
using System.Windows;
using Gardalor;
using Gardalor.Analysis;

/// <summary>
/// The settings client of a tracker analyst (the configurator's IVideoAnalystClient): opens the channel's settings
/// window and runs a preview analyst on the channel's frames while it is open, so the window shows what the analyst
/// makes of them. Subclasses make the window and the analyst (ConfigureSettings).
/// </summary>
public abstract class MotionDetectorPluginSettings : IVideoAnalystClient
{
    protected SettingsHostContext _host;
    protected ChannelSettings _channelSettings;
    protected GeneralSettings _generalSettings;
    protected TrackerAnalystBase _pcAnalyst;
    protected ISettingsChannelControl _pcControl;

    protected abstract ISettingsChannelControl CreateSettingsControl();

    /// <summary>Shows the settings window; sender is the SettingsHostContext of the call. Returns the settings to keep.</summary>
    public abstract PluginSettings ConfigureSettings(Guid constructorGuid, ISettingsHost settingsHost,
        PluginSettings settings, object sender);

    public PluginSettings SetSettings(Guid channel, ISettingsHost settingsHost, PluginSettings settings, object decodingService)
    {
        return ConfigureSettings(channel, settingsHost, settings, new SettingsHostContext(settingsHost, decodingService));
    }

    /// <summary>The preview takes its frames from the settings host.</summary>
    public bool NeedFrameDecodingService()
    {
        return false;
    }

    public List<VideoAnalystZone> GetZones(object channelSpecificSettings)
    {
        return new List<VideoAnalystZone>();
    }

    /// <summary>
    /// Copies of the settings, made whole: new sections where they are missing, and the single people-counting
    /// alert with a counting line (across the middle of the frame until the user draws one).
    /// </summary>
    protected PluginSettings ApplyDefaultSettings(PluginSettings settings)
    {
        var channelSettings = (settings.channelSpecificSettings as ChannelSettings)?.Clone() ?? new ChannelSettings();
        var generalSettings = (settings.generalSettings as GeneralSettings)?.Clone() ?? new GeneralSettings();
        if (channelSettings.Alerts.Count != 1)
            channelSettings.Alerts = new List<AlertSettings> { new AlertSettings(AlertType.PeopleCounting) };
        var alert = channelSettings.Alerts[0];
        if (alert.Points.Count < 2)
            alert.Points = new List<Point> { new Point(0.1, 0.5), new Point(0.9, 0.5) };
        return new PluginSettings { channelSpecificSettings = channelSettings, generalSettings = generalSettings };
    }

    /// <summary>The window's edits become the settings of the dialog.</summary>
    protected void WindowChannelSettingsChanged(object sender, EventArgs e)
    {
        _channelSettings = _pcControl.Settings;
        _generalSettings = _pcControl.GeneralSettings;
    }

    protected void TrackResultComplete(RecogResult result)
    {
        _pcControl?.DrawTrackedObjects(result?.Groups?.Count ?? 0);
    }

    /// <summary>
    /// A frame of the channel (the settings host's frames handler): the preview analyst's tracker detects on it, the
    /// analyst processes it, and the window shows it.
    /// </summary>
    protected virtual void OnNewFrameCame_OnConfigurator(int width, int height, int offset, int stride, byte[] pixels, int bpp)
    {
        var analyst = _pcAnalyst;
        if (analyst != null)
        {
            var now = DateTime.Now;
            var data = new byte[stride * height];
            Buffer.BlockCopy(pixels, offset, data, 0, Math.Min(data.Length, pixels.Length - offset));
            var motionMap = analyst.Tracker?.Detect(width, height, 0, stride, data, now);
            analyst.Process(new ImageData(width, height, data, now, bpp, stride), motionMap, null);
        }
        _pcControl?.ShowFrame(width, height, offset, stride, pixels, bpp);
    }
}
