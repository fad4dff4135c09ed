/*
 * Provides the settings dialog for the people-counting plugin. ConfigureSettings clones the
 * channel settings, forces the first alert to FlowSmart, and builds a live PeopleCountingPlugin
 * whose count, cluster-size and FPS events are drawn onto the dialog. While the modal dialog is
 * open, each configurator frame rebuilds the engine zone from the dialog's current first alert
 * before the base frame handling runs. After the dialog closes, the frame handler is cleared and
 * the analyst is unsubscribed and disposed. The dialog's settings are returned only on
 * confirmation, and the class also creates the control for scheduled report settings.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Analysis.TrackerNS;
using Gardalor.GUI;
using PeopleCounting.Common;
using Gardalor.ScheduledReports;
using Point = System.Windows.Point;

[PluginHasSettings]
[Guid("3FD6A594-8795-44F9-B1E1-8D53112E518C")]
[PluginGUILocalizedName("Tracker.Plugins.PCCountingInternalPluginName")]
public class PeopleCountingSettingsPlugin : MotionDetectorPluginSettings, IScheduledReportSettingsControlCreator
{
    protected override ISettingsChannelControl CreateSettingsControl()
    {
        return new SettingsChannelControlPC();
    }

    public override PluginSettings ConfigureSettings(Guid constructorGuid, ISettingsHost settingsHost,
        PluginSettings settings, object sender)
    {
        _host = (SettingsHostContext)sender;
        var viewSettings = ApplyDefaultSettings(settings);
        _channelSettings = ((ChannelSettings)viewSettings.channelSpecificSettings);
        _generalSettings = ((GeneralSettings)viewSettings.generalSettings);

        // This is the same object as viewSettings, but its channel part is swapped for a clone, so
        // the alert changes below reach the preview analyst but not _channelSettings, which the
        // dialog is initialised with.
        var motionDetectorSettings = viewSettings;
        motionDetectorSettings.channelSpecificSettings =
            ((ChannelSettings)motionDetectorSettings.channelSpecificSettings).Clone();
        var plSettings = ((ChannelSettings)motionDetectorSettings.channelSpecificSettings);
        // An empty alert list gets one PeopleCounting alert so that index 0 exists for the
        // FlowSmart assignment.
        if (plSettings.Alerts.Count == 0)
            plSettings.Alerts.Add(new AlertSettings(AlertType.PeopleCounting));

        plSettings.Alerts[0].PCMethod = PeopleCountingMethod.FlowSmart;
        var analyst = CreateAnalyst(constructorGuid, settingsHost, motionDetectorSettings);
        _pcAnalyst = analyst;

        var win = CreateSettingsControl();
        // When the dialog is a WPF Window, its owner is the active application window, or none
        // when no window is active or there is no current application.
        if (win is Window w)
            w.Owner = Application.Current?.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);

        win.Init(constructorGuid, _channelSettings, _generalSettings);
        _pcControl = win;

        // Frames reach the configurator handler only while the modal dialog is shown; it is
        // removed as soon as ShowDialog returns.
        settingsHost.SetFramesHandler(OnNewFrameCame_OnConfigurator);
        win.ChannelSettingsChanged += WindowChannelSettingsChanged;
        var dialogResult = win.ShowDialog();
        win.ChannelSettingsChanged -= WindowChannelSettingsChanged;
        _pcControl = null;
        settingsHost.SetFramesHandler(null);

        DisposePc(analyst);

        // Only an explicit true result returns the dialog's settings; false or null hands back the
        // incoming settings unchanged.
        if (dialogResult == true)
        {
            return new PluginSettings
            {
                generalSettings = win.GeneralSettings,
                channelSpecificSettings = win.Settings
            };
        }

        return settings;
    }

    /// <summary>
    /// SubscribeEngineEvents comes after the settings calls because it calls into the engine
    /// directly and needs the engine to exist by then.
    /// </summary>
    private PeopleCountingPlugin CreateAnalyst(Guid guid, ISettingsHost settingsHost, PluginSettings settings)
    {
        var analyst = new PeopleCountingPlugin();
        analyst.SetHost(true);

        ((VideoAnalyst)analyst).SetSettings(guid, settingsHost, settings);
        analyst.OnClientSettingsStart(guid);
        analyst.OffRecognitionPeopleCount(true);
        ((MotionDetector)analyst.GetMotionDetector()).AddFullFrameZone();
        analyst.AddTrackResultCompleteHandler(TrackResultComplete);
        // This handler draws counts for the IntDet method, while CountChanged covers FlowSmart;
        // the method filter sits in the two handlers.
        analyst.AddStateCountHandler(OnConfiguratorCountAlt);
        analyst.SubscribeEngineEvents();
        analyst.ClusterSizeChanged += OnConfiguratorClusterSize;
        analyst.CountChanged += OnConfiguratorCount;
        analyst.FpsReported += OnConfiguratorFpsReported;

        return analyst;
    }

    /// <summary>
    /// Removes each handler CreateAnalyst added before deactivating and disposing the analyst.
    /// </summary>
    private void DisposePc(PeopleCountingPlugin analyst)
    {
        analyst.CountChanged -= OnConfiguratorCount;
        analyst.ClusterSizeChanged -= OnConfiguratorClusterSize;
        analyst.RemoveStateCountHandler(OnConfiguratorCountAlt);
        analyst.RemoveTrackResultCompleteHandler(TrackResultComplete);
        analyst.FpsReported -= OnConfiguratorFpsReported;
        analyst.Deactivate();
        ((VideoAnalyst)analyst).Dispose();
    }

    /// <summary>
    /// Создает IScheduledReportSettingsControl для настройки плагина.
    /// </summary>
    /// <returns>IScheduledReportSettingsControl.</returns>
    public IScheduledReportSettingsControl CreateReportSettingsControl(IScheduledReportSettings reportSettings,
        IPluginClientToolSet pluginClientToolSet)
    {
        // Null or settings of another type fall back to the defaults.
        var setts = reportSettings as PeopleCountingScheduledReportSettings ??
                PeopleCountingScheduledReportSettings.GetDefaultSettings();

        return new PeopleCountingReportSettingsControl(setts);
    }

    protected override void OnNewFrameCame_OnConfigurator(int width, int height, int offset, int stride, byte[] pixels, int bpp)
    {
        if (_pcControl != null)
        {
            // Reads the dialog's live settings, so edits take effect on the next frame; Alerts[0]
            // must exist and its Points must hold at least two entries.
            var channelSettings = _pcControl.Settings;
            var alertSet = channelSettings.Alerts[0];
            var line = new Point(alertSet.Points[0].X, alertSet.Points[0].Y);
            var flowpoint = new Point(alertSet.Points[1].X, alertSet.Points[1].Y);
            var clusterSize = new Size(alertSet.ObjWidth_PC, alertSet.ObjHeight_PC);

            ((PeopleCountingPlugin)_pcAnalyst).Zone.GetMode();

            // The first point becomes the line argument and the second the flow point; a new zone
            // is built and assigned on every frame.
            var zone = new PeopleCountingZone(
                line, flowpoint, clusterSize, alertSet.IsFirstDirectionEnter_PeopleCounting,
                alertSet.FullFrameOpticalFlow, alertSet.OFSensitivity);

            ((PeopleCountingPlugin)_pcAnalyst).Zone = zone;
        }

        // Base frame handling runs on every frame, also when no dialog is open.
        base.OnNewFrameCame_OnConfigurator(width, height, offset, stride, pixels, bpp);
    }

    public void OnConfiguratorClusterSize(Size clusterSize)
    {
        if (_pcControl != null)
        {
            _pcControl.DrawClusterRes(clusterSize);
        }
    }

    public void OnConfiguratorCount(int inCount, int outCount)
    {
        if (_pcControl != null)
        {
            var channelSettings = _pcControl.Settings;
            var alertSet = channelSettings.Alerts[0];
            // Drawn only while the first alert uses FlowSmart, so counts from the IntDet handler
            // and from this one never reach the dialog at the same time.
            if (alertSet.PCMethod == PeopleCountingMethod.FlowSmart)
                _pcControl.DrawCountRes(inCount, outCount);
        }
    }

    public void OnConfiguratorCountAlt(int inCount, int outCount)
    {
        if (_pcControl != null)
        {
            var channelSettings = _pcControl.Settings;
            var alertSet = channelSettings.Alerts[0];
            // The IntDet counterpart of OnConfiguratorCount; counts are ignored unless the first
            // alert uses IntDet.
            if (alertSet.PCMethod == PeopleCountingMethod.IntDet)
                _pcControl.DrawCountRes(inCount, outCount);
        }
    }

    public void OnConfiguratorFpsReported(bool warning, double fps)
    {
        if (_pcControl != null)
        {
            var channelSettings = _pcControl.Settings;
            var alertSet = channelSettings.Alerts[0];
            // The FPS message is shown only while the first alert uses FlowSmart.
            if (alertSet.PCMethod == PeopleCountingMethod.FlowSmart)
                _pcControl.ShowFpsMessage(warning, fps);
        }
    }
}
