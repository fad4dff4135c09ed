/*
 * Draws crowd-count overlays into one DrawingVisual that sits on the host's drawing panel.
 * Initialize attaches the visual, makes sure the shared visualizer parameters exist, and registers
 * a checkable menu item whose state is kept in those parameters. Each CrowdCountVisEvent is
 * remembered and drawn as zone rectangles with name and count labels scaled to the panel size, so
 * toggling the menu item can redraw the last event. The Draw* methods each replace the whole
 * visual with one text message at a fixed origin, and Clear empties it.
 */
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using CrowdCounter.Client;
using CrowdCounter.Common;
using GUISDK;
using GUISDK.Themes;
using Localization;
using Strings = Localization.Strings;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

class CrowdCounterVisualizer : PluginVisualiser
{
    /// <summary>
    /// Gives the label font size for a panel width and decides whether labels fit at that width.
    /// </summary>
    private readonly ZoneScaler _xamlToCSharpConverter = new ZoneScaler();

    /// <summary>
    /// The only visual this class draws into; every RenderOpen on it throws away what it held
    /// before.
    /// </summary>
    private readonly DrawingVisual _drawVis = new DrawingVisual();

    private CultureInfo _currLanguage;
    MenuAction _showZones;
    CrowdCounterVisualizerParams _params;
    /// <summary>
    /// The last zone event received, kept so that toggling zones or ShowEvents can redraw it
    /// without waiting for a new event.
    /// </summary>
    CrowdCountVisEvent _videoEvent;

    public override DrawingVisual Visual => _drawVis;

    public CrowdCounterVisualizer(Guid pluginId)
        : base(pluginId)
    { }

    public override void Initialize(Guid trgChannelId, Gardalor.IPluginClientToolSet toolSet, Gardalor.GUI.IPluginVisualizerSet visualizerSet)
    {
        visualizerSet.DrawingPanel.AddVisual(_drawVis);

        base.Initialize(trgChannelId, toolSet, visualizerSet);

        _currLanguage = LocalizationManager.Instance.CurrentLanguage;

        var visParams = visualizerSet.VisualizeParams;

        // Default parameters are created only when none exist; otherwise the stored object is
        // reused, so the zone toggle state lives in ParamsRef.
        if (visParams.ParamsRef == null)
            visParams.ParamsRef = CrowdCounterVisualizerParams.Create();

        // The cast throws InvalidCastException if ParamsRef holds any other type.
        _params = (CrowdCounterVisualizerParams)visParams.ParamsRef;

        // Must run after _params is set, because the menu item takes its initial check state from
        // _params.IsShowZones.
        InintContextMenu();
        
    }
    
    private void InintContextMenu()
    {
        _showZones = new MenuAction(
            MenuActionGroups.PluginGroup,
            int.MaxValue - 1,
            null)
        {
            IsCheckable = true,
            IsPlugin = true,
            IsImage = true,
            Header = Strings.Plugins.CrowdCounter.ShowZonesMenuItem,
            IsChecked = _params.IsShowZones,
            PathImage = PathIconDictionary.GetTemplateByName("HeatMap24Px"),
            Command = new RelayCommand(IsShowZonesChanged),
        };

        RegisterPluginMenuAction(_showZones);
    }

    /// <summary>
    /// Copies the menu item's check state into the parameters, clears the overlay when zones are
    /// turned off, and redraws the last event if one has arrived.
    /// </summary>
    private void IsShowZonesChanged(object obj)
    {
        _params.IsShowZones = _showZones.IsChecked;

        if (!_params.IsShowZones)
            Clear();
        
        if (_videoEvent != null)
            ProccessVideoEvent(_videoEvent);
    }

    /// <summary>
    /// Only CrowdCountVisEvent is handled here; other event types fall through without any drawing.
    /// </summary>
    public override void ProcessEvent(Guid channelId, RawEvent chEv, bool isAlarm)
    {
        if (chEv is CrowdCountVisEvent e)
            ProccessVideoEvent(e);
    }

    public void ProccessVideoEvent(CrowdCountVisEvent e)
    {
        var dc = _drawVis.RenderOpen();

        // The event is stored even when zones are hidden, so turning zones on later can draw it.
        _videoEvent = e;
        if (_params.IsShowZones)
        {
            try
            {
                double width = DrawPanel.PanelWidth;
                double height = DrawPanel.PanelHeight;
                double fontSize = _xamlToCSharpConverter.GetFontSizeByWidth(width);

                SolidColorBrush backgr = new SolidColorBrush(StyleDictionary.OrangeBrush.Color) { Opacity = 0.2 };
                SolidColorBrush countColor = StyleDictionary.OrangeBrush;
                SolidColorBrush alarmCountColor = new SolidColorBrush(Colors.Red);
                Typeface typeface = new Typeface(StyleDictionary.RegularFontFamily.Source);
                Pen pen = new Pen(StyleDictionary.OrangeBrush, 1.0);

                // ZoneRect values are fractions of the panel: Left 0.25 on an 800-wide panel gives
                // x = 200, and Width 0.5 gives 400 pixels.
                foreach (var zone in e.Data)
                {
                    Rect drawingRect = new Rect(
                            zone.ZoneRect.Left * width,
                            zone.ZoneRect.Top * height,
                            zone.ZoneRect.Width * width,
                            zone.ZoneRect.Height * height);

                    dc.DrawRectangle(null, pen, drawingRect);

                    FormattedText ft;
                    // A count equal to MaxCnt still counts as normal; only Cnt above MaxCnt adds
                    // "!" and uses red, so MaxCnt 10 with Cnt 11 draws "!Name: 11".
                    if (zone.Cnt <= zone.MaxCnt)
                        ft = new FormattedText($"{zone.Name}: {zone.Cnt}",
                            _currLanguage,
                            FlowDirection.LeftToRight,
                            typeface, fontSize, countColor);
                    else
                        ft = new FormattedText($"!{zone.Name}: {zone.Cnt}",
                            _currLanguage,
                            FlowDirection.LeftToRight,
                            typeface, fontSize, alarmCountColor);

                    // When the scaler reports the panel as too narrow, labels are skipped but
                    // rectangles are still drawn; the +2/+1 offset puts the text just inside the
                    // top-left corner.
                    if (_xamlToCSharpConverter.IsShowDetectedName(width))
                        dc.DrawText(ft, new Point(zone.ZoneRect.Left * width + 2, zone.ZoneRect.Top * height + 1));
                }
            }
            finally
            {
                // Closing the context commits the drawing into the visual.
                dc.Close();
            }
        }
    }

    public void DrawNotice(CrowdCountNoticeEvent e)
    {
        DrawingContext dc = _drawVis.RenderOpen();

        try
        {

            string message = e.Comment;
            Point origin = new Point() { X = 40.0, Y = 40.0 };
            var tf = new Typeface("Calibri Bold");
            var red = StyleDictionary.OrangeBrush;
            // Notice text uses a fixed size of 32 at (40, 40), whatever the panel size.
            var frt = new FormattedText(message, _currLanguage, FlowDirection.LeftToRight, tf, 32, red);

            dc.DrawText(frt, origin);
        }
        finally
        {
            dc.Close();
        }
    }

    public void DrawAlert(CrowdCountAlertEvent e)
    {
        DrawingContext dc = _drawVis.RenderOpen();

        try
        {
            string message = e.Comment;
            Point origin = new Point() { X = 40.0, Y = 40.0 };
            var tf = new Typeface("Calibri Bold");
            var red = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
            // The font size scales with panel width against an 800-pixel reference and is capped
            // at 32: 400 wide gives 16, 1600 wide gives 32; the result is truncated to an int.
            int fontSize = (int)Math.Min(32.0 * DrawPanel.PanelWidth / 800.0, 32);
            var frt = new FormattedText(message, _currLanguage, FlowDirection.LeftToRight, tf, fontSize, red);

            dc.DrawText(frt, origin);
        }
        finally
        {
            dc.Close();
        }
    }

    public void DrawCalm(CrowdCountCalmEvent e)
    {
        DrawingContext dc = _drawVis.RenderOpen();

        try
        {
            string message = e.Comment;
            Point origin = new Point() { X = 40.0, Y = 40.0 };
            var typeface = new Typeface("Calibri Bold");
            var red = new SolidColorBrush(Color.FromArgb(255, 0, 200, 0));
            // The same width-based sizing as DrawAlert, drawn in green.
            int fontSize = (int)Math.Min(32.0 * DrawPanel.PanelWidth / 800.0, 32);
            var frt = new FormattedText(message, _currLanguage, FlowDirection.LeftToRight, typeface, fontSize, red);

            dc.DrawText(frt, origin);
        }
        finally
        {
            dc.Close();
        }
    }

    public void DrawEvent(CrowdCountEvent e)
    {
        DrawingContext dc = _drawVis.RenderOpen();

        try
        {
            string message = e.Comment;
            Point origin = new Point() { X = 40.0, Y = 40.0 };
            var typeface = new Typeface("Calibri Bold");
            var red = StyleDictionary.OrangeBrush;
            // Event text uses a fixed size of 60.
            var frt = new FormattedText(message, _currLanguage, FlowDirection.LeftToRight, typeface, 60, red);

            dc.DrawText(frt, origin);
        }
        finally
        {
            dc.Close();
        }
    }

    public override void Clear()
    {
        // Opening a render context and closing it at once leaves the visual empty.
        _drawVis.RenderOpen().Close();
    }

    protected override void ShowEvents()
    {
        // Forces zones on and redraws, which also stores IsShowZones = true in the parameters.
        _showZones.IsChecked = true;
        IsShowZonesChanged(null);
    }
}
