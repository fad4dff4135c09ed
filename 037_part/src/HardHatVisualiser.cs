/*
 * Draws red boxes, each labelled with the no-hard-hat text, over the video for alarm detections,
 * and hosts a warning control beside them. ProcessEvent fills the shared list
 * shawnTrajectoryStates and redraws. In archive mode the list holds one alert event's rectangle;
 * live, it holds a batch of trajectory states. RedrawFrame renders the list by scaling fractional
 * rectangles to the panel size. In live mode it clears instead when the menu toggle has turned box
 * display off. Initialize must run before events arrive, because it sets DrawingPanel and
 * visualizerParams, which drawing reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Gardalor;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using GUISDK.Themes;
using HardHatDetection.Client;
using HardHatDetection.Common;
using HardHatDetection.Common.Events;
using Localization;
using Strings = Localization.Strings;

internal class HardHatVisualiser : Gardalor.GUI.PluginVisualiser
{
    #region private fields
    /// <summary>
    /// Set in Initialize, and RedrawFrame reads its size, so it is null before then.
    /// </summary>
    protected Gardalor.GUI.IDrawingPanel DrawingPanel;

    private readonly DrawingVisual drawingVisual;
    private readonly HardHatUserControl _hardHatUserControl;
    /// <summary>
    /// Holds the detections currently drawn; each drawable event replaces the whole list, and
    /// resizes and menu toggles redraw from it.
    /// </summary>
    private readonly List<TrajectoryState> shawnTrajectoryStates = new List<TrajectoryState>();
    private VisualizerParams visualizerParams;
    #endregion

    public override DrawingVisual Visual
    {
        get { return drawingVisual; }
    }

    public HardHatVisualiser(Guid clientPluginTypeGuid)
        : base(clientPluginTypeGuid)
    {
        drawingVisual = new DrawingVisual();
        _hardHatUserControl = new HardHatUserControl();
    }

    public override void Initialize(Guid channelId, Gardalor.IPluginClientToolSet pluginClientTools, Gardalor.GUI.IPluginVisualizerSet visualizerSet)
    {
        base.Initialize(channelId, pluginClientTools, visualizerSet);

        DrawingPanel = visualizerSet.DrawingPanel;
        DrawingPanel.AddVisual(drawingVisual);
        ControlsContrainer.Children.Add(_hardHatUserControl);

        var visualParams = visualizerSet.VisualizeParams;
        // Creates the params object only when none is stored yet, so an existing one and its
        // ShowObjRects value are reused.
        if (visualParams.ParamsRef == null)
            visualParams.ParamsRef = new VisualizerParams();
        visualizerParams = (VisualizerParams)visualParams.ParamsRef;

        InitMenu();
        // Release removes this handler, so the two must stay paired.
        ControlsContrainer.SizeChanged += OnControlsContraineOnSizeChanged;
    }

    public override void ProcessEvent(Guid channelId, RawEvent channelEvent, bool isAlarm)
    {
        // Each draw method returns early for events of other types, so other events leave the
        // drawing as it is.
        if (ArchiveMode)
            DrawAlarmObjectInArchive(channelEvent);
        else
            DrawAlarmObjectsRealTime(channelEvent);

        if (channelEvent is ModuleNotInstalled)
            _hardHatUserControl.WarningText = string.Format("{0}", Strings.Plugins.General.NeuroLibFull);

        if (channelEvent is NnEngineNotInitializedEvent)
            _hardHatUserControl.WarningText = $"{Strings.Plugins.General.TFMemoryOverflow} {Strings.Plugins.HardHatDetection.DetectorTitle.ToLowerInvariant()}.";
    }

    public override void Clear()
    {
        // Opening the render context and closing it with nothing drawn replaces the visual's
        // content with an empty drawing.
        drawingVisual.RenderOpen().Close();
    }

    public override void Release()
    {
        ControlsContrainer.SizeChanged -= OnControlsContraineOnSizeChanged;
        base.Release();
    }

    private void OnControlsContraineOnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        var panel = (Panel) sender;
        if (panel == null)
            return;

        // Below 370 px wide the control is collapsed and nothing is redrawn; a 300 px panel, for
        // example, hides it.
        if (panel.ActualWidth < 370)
        {
            _hardHatUserControl.Visibility = Visibility.Collapsed;
            return;
        }

        _hardHatUserControl.Visibility = Visibility.Visible;
        _hardHatUserControl.Height = panel.ActualHeight - 30;
        _hardHatUserControl.Width = panel.ActualWidth;

        // The panel size changed, so the boxes are rescaled to it.
        RedrawFrame();
    }

    private void RedrawFrame()
    {
        // In archive mode boxes are drawn regardless of the ShowObjRects toggle.
        if (!ArchiveMode && !visualizerParams.ShowObjRects)
        {
            Clear();
            return;
        }

        var DrawingSize = new Size(DrawingPanel.PanelWidth, DrawingPanel.PanelHeight);
        using (var drawingContext = drawingVisual.RenderOpen())
            DrawTrajectoryStates(drawingContext, DrawingSize, shawnTrajectoryStates);
    }

    private static void DrawTrajectoryStates(DrawingContext drawingContext, Size drawingSize, IEnumerable<TrajectoryState> chackeds)
    {
        var brush = new SolidColorBrush(Colors.Red);
        var pen = new Pen(brush, 6);

        var typeface = new Typeface(StyleDictionary.RegularFontFamily.Source);
        var formattedText = new FormattedText(Strings.Plugins.HardHatDetection.NoHardhat, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 20, brush);

        foreach (var state in chackeds)
        {
            // The condition parses as Alarm || (count > 0 && count <= 3), so a non-alarm state is
            // drawn only while AlarmFrameCount is 1, 2 or 3.
            if (state.Alarm || state.AlarmFrameCount > 0 && state.AlarmFrameCount <= 3)
            {
                // LastNodeRect is in fractions of the frame: an X of 0.25 on an 800 px wide panel
                // puts the left edge at 200 px.
                var rect = new Rect(state.LastNodeRect.X*drawingSize.Width, state.LastNodeRect.Y*drawingSize.Height,
                    state.LastNodeRect.Width*drawingSize.Width, state.LastNodeRect.Height*drawingSize.Height);
                drawingContext.DrawRectangle(null, pen, rect);

                // The label sits 25 px above the box's top edge.
                var point = new Point(state.LastNodeRect.X * drawingSize.Width, state.LastNodeRect.Y * drawingSize.Height - 25);
                drawingContext.DrawText(formattedText, point);
            }
        }
    }
    #region visualicer settings menu
    private void InitMenu()
    {
        var menuAction = new MenuAction(null)
        {
            IsCheckable = true,
            Header = Strings.Plugins.HardHatDetection.ShowObjRects,
            IsChecked = visualizerParams.ShowObjRects,
            Command = new Gardalor.GUI.RelayCommand(ShawObjCallback)
        };

        var pluginMenuAction = new MenuAction(3, int.MaxValue - 1, null)
        {
            Header = Strings.Plugins.HardHatDetection.DetectorTitle,
            IsPlugin = true
        };

        pluginMenuAction.Items.Add(menuAction);
        RegisterPluginMenuAction(pluginMenuAction);
    }

    private void ShawObjCallback(object arg)
    {
        // Flips the flag on the shared params object, so the choice is kept in ParamsRef, then
        // redraws at once.
        visualizerParams.ShowObjRects = !visualizerParams.ShowObjRects;
        RedrawFrame();
    }
    #endregion

    #region drawing
    private void DrawAlarmObjectInArchive(RawEvent channelEvent)
    {
        var hardHatDetectionAlertEvent = channelEvent as HardHatDetectionAlertEvent;
        if(hardHatDetectionAlertEvent == null)
            return;

        shawnTrajectoryStates.Clear();
        // Alarm is true, so this single rectangle always passes the draw filter in
        // DrawTrajectoryStates.
        var trajectoryState = new TrajectoryState(DetectionResultType.HumanWithoutHardHat, hardHatDetectionAlertEvent.Rect, true, 1);
        shawnTrajectoryStates.Add(trajectoryState);
        RedrawFrame();
    }

    private void DrawAlarmObjectsRealTime(RawEvent channelEvent)
    {
        var trajectoryStateVisualizationEvent = channelEvent as TrajectoryStateVisualizationEvent;
        if(trajectoryStateVisualizationEvent == null)
            return;

        shawnTrajectoryStates.Clear();
        // When Results is null the list stays empty, and the redraw clears every box.
        if (trajectoryStateVisualizationEvent.Results != null)
            shawnTrajectoryStates.AddRange(trajectoryStateVisualizationEvent.Results);

        RedrawFrame();
    }
    #endregion
}
