/*
 * Plugs tampering detection into the host. Initialize registers an analyst client type and a
 * real-time visualiser tied to that client's GUID. The analyst client's SetSettings seeds a modal
 * settings window from the channel's stored flags, or from all five flags when none are stored,
 * and returns new PluginSettings only if the chosen flags differ. The visualiser adds its
 * DrawingVisual to the host drawing panel. On each on-screen tampering event it applies the
 * channel's rotation and redraws the event's comment text, and a no-alert event clears the
 * drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using GUISDK.Themes;
using Localization;
using Strings = Localization.Strings;
using Tampering.Common;
using Application = System.Windows.Application;
using Brush = System.Windows.Media.Brush;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;

/// <summary>
/// Тампер @plugin.
/// </summary>
[Guid("9F59DE23-32AB-4E39-A540-1B14D22CEA59")]
public class TamperingPlugin : IPlugin
{
    public Guid Id =>
        new Guid("9F59DE23-32AB-4E39-A540-1B14D22CEA59");

    public string Name =>
         Strings.Plugins.Tampering.TamperingPluginName;

    public string Manufacturer =>
        "LtvGorizont";

    public void Initialize(IPluginHost host)
    {
        // This GUID matches the Guid attribute on TamperingAnalystClient, which ties the
        // visualiser to that client type.
        var types = new List<Guid> {new Guid( "37EA4B56-949B-4AB7-B8A7-80EB116BF56D")};

        host.RegisterAnalystClient(typeof(TamperingAnalystClient));
        host.RegisterRTVisualizer(typeof(TamperingVisualiser), types);
    }
}

[Guid("37EA4B56-949B-4AB7-B8A7-80EB116BF56D")]
[PluginHasSettings]
[Gardalor.PluginGUILocalizedNameAttribute("Plugins.Tampering.TamperingPluginName")]
class TamperingAnalystClient : IVideoAnalystClient
{
    public PluginSettings SetSettings(Guid channel, ISettingsHost settingsHost, PluginSettings settings, object decodingService)
    {
        // A direct cast: a null stored value stays null and is replaced by the defaults below,
        // while an object of another type throws InvalidCastException.
        var defectsSetting = (TamperingSettings) settings.channelSpecificSettings;
        if (defectsSetting == null)
            defectsSetting = new TamperingSettings()
            {
                // сначала включаем все настройки по умолчанию
                Enum = TamperingType.CameraCovered | TamperingType.Lightening | TamperingType.CameraMoving |
                       TamperingType.Defocusing | TamperingType.ShutoffLight
            };


        // The owner is the application's active window, or null when no window is active or there
        // is no current Application.
        var window = new TamperingSettingsWindow(defectsSetting.Enum)
        {
            Owner = Application.Current?.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
        };

        // Blocks until the window closes; its Settings then hold the confirmed flags after OK, or
        // the initial flags after Cancel.
        window.ShowDialog();

        // Example: stored CameraCovered|Defocusing, the user unticks Defocusing and clicks OK, so
        // new settings holding only CameraCovered are returned and generalSettings is carried
        // over. When nothing changed, the original object is returned unchanged.
        if (defectsSetting.Enum != window.Settings)
            return new PluginSettings()
            {
                generalSettings = settings.generalSettings,
                channelSpecificSettings = new TamperingSettings() { Enum = window.Settings }
            };
        return settings;
    }

    /// <summary>
    /// Reports that the client needs no frame decoding service.
    /// </summary>
    public bool NeedFrameDecodingService()
    {
        return false;
    }

    /// <summary>
    /// The client defines no zones, so this returns a new empty list on every call.
    /// </summary>
    public List<VideoAnalystZone> GetZones(object channelSpecificSettings)
    {
        return new List<VideoAnalystZone>();
    }
}

class TamperingVisualiser : PluginVisualiser
{
    /// <summary>
    /// Set in Initialize; RotateVisual reads its size to find the rotation centre, so events must
    /// not arrive before Initialize.
    /// </summary>
    IDrawingPanel _drawingPanel;

    /// <summary>
    /// Picks the font size and decides whether text is shown, both from the panel width.
    /// </summary>
    readonly PanelScaleHelper _scaleHelper = new PanelScaleHelper();
    readonly DrawingVisual _visual = new DrawingVisual();

    public TamperingVisualiser(Guid channelId) : base(channelId)
    {
    }

    /// <summary>
    /// This single visual is added to the panel once, and each redraw replaces its content rather
    /// than adding new visuals.
    /// </summary>
    public override DrawingVisual Visual => _visual;

    public override void Initialize(Guid channelId, IPluginClientToolSet clientToolSet, IPluginVisualizerSet pluginVisualizerSet)
    {
        _drawingPanel = pluginVisualizerSet.DrawingPanel;
        pluginVisualizerSet.DrawingPanel.AddVisual(_visual);
        base.Initialize(channelId, clientToolSet, pluginVisualizerSet);
    }

    public override void ProcessEvent(Guid channelId, RawEvent chEv, bool isAlarm)
    {
        if (chEv is TamperingOnScreenEvent)
        {
            // The rotation mode is read from the configuration on every event, so a changed mode
            // takes effect with the next event.
            var rotationMode = GetChannelRotationMode(channelId);
            RotateVisual(_visual, rotationMode);

            var ev = (TamperingOnScreenEvent)chEv;
            DrawEventText(ev);
        }

        // Clearing removes the text drawn by an earlier on-screen event.
        if (chEv is TamperingNoAlertEvent)
        {
            Clear();
        }
    }

    public void DrawEventText(TamperingOnScreenEvent alertEvent)
    {
        // RenderOpen discards the visual's previous content; closing the context in finally
        // commits the drawing even if text creation throws.
        var context = _visual.RenderOpen();
        try
        {
            var fontSize = _scaleHelper.GetFontSize(DrawPanel.PanelWidth);

            var name = alertEvent.Comment;
            // The text is offset by two font sizes from the top-left corner; for example, a font
            // size of 12 places it at (24, 24).
            var position = new Point { X = fontSize * 2, Y = fontSize * 2 };

            var typeface = new Typeface(StyleDictionary.RegularFontFamily.Source);
            SolidColorBrush fontColor = StyleDictionary.OrangeBrush;

            var formattedText =
                new FormattedText(name, LocalizationManager.Instance.CurrentLanguage,
                    System.Windows.FlowDirection.LeftToRight,
                    typeface,
                    fontSize,
                    fontColor);

            // When the helper reports the text as not visible for this width, nothing is drawn,
            // and the visual stays empty because RenderOpen has already cleared it.
            if (_scaleHelper.IsTextVisible(DrawPanel.PanelWidth))
            {
                context.DrawText(formattedText, position);
            }
        }
        finally
        {
            context.Close();
        }
    }



    public override void Clear()
    {
        // Opening and closing a context with no drawing empties the visual.
        _visual.RenderOpen().Close();
    }

    private void RotateVisual(DrawingVisual visual, RotationModes rotationMode)
    {
        if (visual == null)
            return;
        
            // Only 180-degree mode sets a transform; for example, a 1920x1080 panel rotates around
            // (960, 540). Other modes leave the current transform as it is.
            if (rotationMode == RotationModes.By180Degree)
            {
                // Определите точку для поворота (центр панели рисования)
                var center = new Point(_drawingPanel.PanelWidth / 2, _drawingPanel.PanelHeight / 2);

                // Создайте новый RotateTransform с углом 180 градусов и точкой вращения
                var rotateTransform = new RotateTransform(180, center.X, center.Y);

                
                // The transform applies to the whole visual, including text drawn by later
                // redraws.
                visual.Transform = rotateTransform;
            }
    }

    private RotationModes GetChannelRotationMode(Guid channelId)
    {
        // The result of FindChannel is used directly, so the channel must exist in the
        // configuration.
        return PluginClientToolset.ConfigReader.FindChannel(channelId).MainStreamRotationMode;
    }
}
