/*
 * Shared drawing code for the smoke and fire overlays. Initialize adds one DrawingVisual to the
 * host panel, loads the channel settings (using defaults if they are null) and gets or creates the
 * VisualiserParams kept by the host. Subclasses pass each raw event to two generic helpers, and
 * each helper redraws the single visual with one labelled rectangle. Opening the visual again
 * replaces what was drawn before, so only the latest detection is shown. Clear empties the visual.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.GUI;
using GUISDK;
using SmokeFireDetectorLogic;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Gardalor.Common;
using GUISDK.Themes;

abstract class SmokeFireVisualiserBase : PluginVisualiser
{
  #region Fields
  protected readonly DrawingVisual _visual = new DrawingVisual();
  protected IDrawingPanel drawingPanel;
  /// <summary>
  /// Gives the label font size for a panel width and decides whether text is shown at that width.
  /// </summary>
  readonly PanelScaleHelper _dpi = new PanelScaleHelper();
  protected DrawingContext drawingContext;
  protected SmokeFireDetectorSettings settings;
  /// <summary>
  /// Held through the host's VisualizeParams.ParamsRef, so the show flags outlive this instance.
  /// </summary>
  protected VisualiserParams VisualiserParams;

  #endregion

  #region Properties
  public abstract string EventName { get; }

  public abstract string PossibleEventName { get; }

  #endregion

  protected SmokeFireVisualiserBase(Guid pluginId) : base(pluginId)
  {
  }

  #region Methods

  public override void Initialize(Guid channelId, IPluginClientToolSet pluginClientToolSet, IPluginVisualizerSet pluginVisualizerSet)
  {
    base.Initialize(channelId, pluginClientToolSet, pluginVisualizerSet);
    drawingPanel = pluginVisualizerSet.DrawingPanel;
    drawingPanel.AddVisual(_visual);
    // A null channelSpecificSettings stays null after the cast and falls back to defaults on the
    // next line.
    var pluginSettings = (SmokeFireDetectorSettings)pluginClientToolSet.ConfigReader.GetFullPluginSettingsForChannel(AnalystPluginId, channelId).channelSpecificSettings;
    settings = pluginSettings ?? SmokeFireDetectorSettings.DefaultSettings();

    PluginVisualizerParams pluginVisualizeParams = pluginVisualizerSet.VisualizeParams;
    // The params are created only when ParamsRef is empty, so show or hide choices already stored
    // there are kept.
    if (pluginVisualizeParams.ParamsRef == null)
      pluginVisualizeParams.ParamsRef = VisualiserParams.Create();
    VisualiserParams = (VisualiserParams)pluginVisualizeParams.ParamsRef;
  }

  public abstract override void ProcessEvent(Guid channelId, RawEvent chEv, bool isAlarm);

  protected void ProcessVisualisatorAlarmEvent<TVisAlarmEvent>(RawEvent chEv)
      where TVisAlarmEvent : SmokeFireBaseEvent
  {
    // Events of other types are ignored, so subclasses can pass every event to both helpers.
    if (chEv is TVisAlarmEvent)
    {
      TVisAlarmEvent smokeVisEv = (TVisAlarmEvent)chEv;
      // NoSmoke wipes the frame instead of drawing; StrongSmoke draws red with the confirmed name, any
      // other state orange with the possible name.
      if (smokeVisEv.State == DetectorState.NoSmoke)
      {
        Clear();
        return;
      }

      var indicatorColor = StyleDictionary.OrangeBrush;
      var notificationMessage = PossibleEventName;

      if (smokeVisEv.State == DetectorState.StrongSmoke)
      {
        indicatorColor = new SolidColorBrush(Colors.Red);
        notificationMessage = EventName;
      }

      DrawEventRectangle(smokeVisEv.Rect, notificationMessage, indicatorColor);

    }
  }

  protected void ProcessAlarmEvent<TAlarmEventType>(RawEvent chEv)
      where TAlarmEventType : RectContainingEvent
  {
    if (chEv is TAlarmEventType)
    {
      TAlarmEventType smokeEv = (TAlarmEventType)chEv;
      // Confirmed alarm events are always drawn in red with the confirmed name, whatever their
      // detection state.
      SolidColorBrush indicatorColor = new SolidColorBrush(Colors.Red);
      DrawEventRectangle(smokeEv.Rect, EventName, indicatorColor);
    }
  }


  protected void DrawEventRectangle(Rect area, string frontText, SolidColorBrush indicatorColor)
  {

    // Event rectangles are fractions of the panel: area (0.25, 0.5, 0.1, 0.2) on an 800 by 600
    // panel becomes a rectangle at 200,300 with a size of 80 by 120.
    double aimW = DrawPanel.PanelWidth;
    double aimH = DrawPanel.PanelHeight;
    double scaledFrontSize = _dpi.GetFontSize(aimW);

    // RenderOpen replaces the visual's earlier content, and closing in finally commits the new
    // drawing even if drawing throws.
    drawingContext = _visual.RenderOpen();
    Pen indicatorPen = new Pen(indicatorColor, 2.0);
    Typeface typeface = new Typeface(StyleDictionary.RegularFontFamily.Source);

    try
    {
      // A negative origin or a zero size draws nothing, so the commit leaves an empty visual and
      // the earlier rectangle disappears.
      if (area.X >= 0 && area.Y >= 0 && area.Width > 0 && area.Height > 0)
      {
        Rect aimRect = new Rect(area.X * aimW, area.Y * aimH, area.Width * aimW, area.Height * aimH);
        drawingContext.DrawRectangle(null, indicatorPen, aimRect);

        // The label sits inside the rectangle's bottom-left corner, 1 unit in from the left edge
        // and the font size plus 4 above the bottom edge.
        Point frontPoint = new Point(aimRect.Left + 1, aimRect.Bottom - scaledFrontSize - 4);
        var formatedText = new FormattedText(frontText,
            System.Globalization.CultureInfo.CurrentCulture,
            FlowDirection.LeftToRight,
            typeface,
            Math.Round(scaledFrontSize),
            indicatorColor);

        // On a narrow panel the label is left out but the rectangle is still drawn.
        if (_dpi.IsTextVisible(aimW))
        {
          drawingContext.DrawText(formatedText, frontPoint);
        }
      }
    }
    finally
    {
      drawingContext.Close();
      drawingContext = null;
    }

  }

  public override void Clear()
  {
    // Opening and closing at once with no drawing replaces the visual's content with nothing.
    _visual.RenderOpen().Close();
  }

  #endregion
}
