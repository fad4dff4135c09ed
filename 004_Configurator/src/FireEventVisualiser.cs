/*
 * Draws fire detections on the live view by building on SmokeFireVisualiserBase. When fire
 * detection is enabled, Initialize adds a checkable menu entry whose state is kept in the shared
 * VisualiserParams.IsShowFireEvents. That flag gates ProcessEvent, and unchecking it clears the
 * overlay.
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

class FireEventVisualiser : SmokeFireVisualiserBase
{
    private MenuAction _menuAction;

    private readonly DrawingVisual _visual;

    public override string EventName => Strings.Plugins.SmokeFireDetector.FireEventName;

    public override string PossibleEventName => Strings.Plugins.SmokeFireDetector.PossibleFireEventName;

    /// <summary>
    /// Returns the base class visual, which is the one the base Initialize adds to the drawing
    /// panel.
    /// </summary>
    public override DrawingVisual Visual => base._visual;

    public FireEventVisualiser(Guid pluginId) : base(pluginId)
    {
    }

    public override void Initialize(Guid channelId, IPluginClientToolSet pluginClientToolSet, IPluginVisualizerSet pluginVisualizerSet)
    {
        // The base call must come first because it loads the settings and VisualiserParams read
        // below.
        base.Initialize(channelId, pluginClientToolSet, pluginVisualizerSet);

        if (!settings.DetectFire)
        {
            return;
        }
        // The entry starts checked or unchecked from the stored flag, so the user's earlier choice
        // survives a new visualiser.
        _menuAction = new MenuAction { IsPlugin = true, IsCheckable = true, IsChecked = VisualiserParams.IsShowFireEvents, Header = Strings.Plugins.SmokeFireDetector.ShowFireEvents, Command = new RelayCommand(OnShowEventChecked) };
        RegisterPluginMenuAction(_menuAction);
    }

    private void OnShowEventChecked(object parameter)
    {
        // WPF toggles a checkable item's IsChecked before it runs the command, so this reads the
        // new state and stores it.
        VisualiserParams.IsShowFireEvents = ((MenuItem)_menuAction).IsChecked;
        if (!VisualiserParams.IsShowFireEvents)
        {
            Clear();
        }

    }

    public override void ProcessEvent(Guid channelId, Gardalor.RealTimeFrameProviding.RawEvent chEv, bool isAlarm)
    {
        if (!VisualiserParams.IsShowFireEvents)
        {
            return;
        }
        // Each helper tests the event type itself, so one raw event is drawn by at most the helper
        // whose type matches.
        ProcessVisualisatorAlarmEvent<FireVisualisatorEvent>(chEv);
        ProcessAlarmEvent<FireAlarmEvent>(chEv);
    }

    /// <summary>
    /// Does nothing when fire detection is off in settings, as no menu action exists then.
    /// </summary>
    protected override void ShowEvents()
    {
        if (_menuAction == null)
        {
            return;
        }
        ((MenuItem)_menuAction).IsChecked = true;
        // Calling the handler directly stores the now-true flag, as a menu click would.
        OnShowEventChecked(null);
    }
}
