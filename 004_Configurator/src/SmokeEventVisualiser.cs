/*
 * Draws smoke detections on the live view on top of SmokeFireVisualiserBase. Its menu entry exists
 * only while smoke detection is enabled in the channel settings. The entry's checked state is
 * stored in VisualiserParams.IsShowSmokeEvents and decides whether incoming events are drawn.
 */
using Gardalor;
using Gardalor.GUI;
using GUISDK.Themes;
using Localization;
using Strings = Localization.Strings;
using SmokeFireDetectorLogic;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MenuAction = Gardalor.GUI.MenuAction;

class SmokeEventVisualiser : SmokeFireVisualiserBase
{
    private MenuAction _menuAction;

    private readonly DrawingVisual _visual;

    public override string EventName => Strings.Plugins.SmokeFireDetector.SmokeEventName;

    public override string PossibleEventName => Strings.Plugins.SmokeFireDetector.PossibleSmokeEventName;

    /// <summary>
    /// Exposes the visual that the base class has already added to the drawing panel.
    /// </summary>
    public override DrawingVisual Visual => base._visual;

    public SmokeEventVisualiser(Guid pluginId) : base(pluginId)
    {
    }

    public override void Initialize(Guid channelId, IPluginClientToolSet pluginClientToolSet, IPluginVisualizerSet pluginVisualizerSet)
    {
        // The base call loads settings and VisualiserParams, which the DetectSmoke test and the
        // menu setup below both need.
        base.Initialize(channelId, pluginClientToolSet, pluginVisualizerSet);

        if (!settings.DetectSmoke)
        {
            return;
        }
        // The initial check mark comes from the stored flag rather than a fixed value.
        _menuAction = new MenuAction { IsPlugin = true, IsCheckable = true, IsChecked = VisualiserParams.IsShowSmokeEvents, Header = Strings.Plugins.SmokeFireDetector.ShowSmokeEvents, Command = new RelayCommand(OnShowEventChecked) };
        RegisterPluginMenuAction(_menuAction);
    }

    private void OnShowEventChecked(object parameter)
    {
        // The cast to MenuItem reads the IsChecked value that WPF has already flipped for the
        // click that triggered this command.
        VisualiserParams.IsShowSmokeEvents = ((MenuItem)_menuAction).IsChecked;
        if (!VisualiserParams.IsShowSmokeEvents)
        {
            // Hiding wipes whatever rectangle is on screen right away instead of waiting for the
            // next event.
            Clear();
        }
    }

    public override void ProcessEvent(Guid channelId, Gardalor.RealTimeFrameProviding.RawEvent chEv, bool isAlarm)
    {
        if (!VisualiserParams.IsShowSmokeEvents)
        {
            return;
        }
        // The helper for possible/confirmed states runs first and the alarm helper second, and
        // each draws only when the event has its type.
        ProcessVisualisatorAlarmEvent<SmokeVisualisatorEvent>(chEv);
        ProcessAlarmEvent<SmokeAlarmEvent>(chEv);
    }

    /// <summary>
    /// Does nothing when smoke detection is off in settings, as no menu action exists then.
    /// </summary>
    protected override void ShowEvents()
    {
        if (_menuAction == null)
        {
            return;
        }
        ((MenuItem)_menuAction).IsChecked = true;
        // The handler is reused so the stored flag follows the forced check mark.
        OnShowEventChecked(null);
    }
}
