/*
 * Draws heat-map images over a channel's view and adds a plugin menu for showing them and choosing
 * color scheme and scale. Initialize loads or creates the HeatMapVisualizerParams held by the
 * visualizer set. It then sends the saved scheme, scale and show state to the HeatMapPlugin on
 * this channel as commands and registers the menu. Each menu handler updates the params, keeps the
 * check marks consistent and sends the matching command. ProcessEvent decodes each incoming JPEG
 * and redraws the whole visual, and Clear empties it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Gardalor;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;

using GUISDK.Helpers;
using GUISDK.Themes;

using Localization;
using Strings = Localization.Strings;

using HeatMaps;
using HeatMaps.Logic;

internal class HeatMapVisualizer : PluginVisualiser
{
    /// <summary>
    /// The single visual holding the overlay; each redraw replaces its content rather than adding
    /// to it.
    /// </summary>
    private readonly DrawingVisual m_drawingVisual = new DrawingVisual();

    /// <summary>
    /// The same object as visorSet.VisualizeParams.ParamsRef, so changes made by the menu handlers
    /// are written into the visualizer set's params.
    /// </summary>
    private HeatMapVisualizerParams m_Param;
    
    private MenuAction m_miShow;
    private MenuAction m_miScaleTypeLin;
    private MenuAction m_miScaleTypeLog;
    private MenuAction m_miScaleTypeExp;
    private MenuAction m_miColorSchemeBlueGreenYellowRed;
    private MenuAction m_miColorSchemeVioletYellow;
    private MenuAction m_miColorSchemeBlueRed;
    private IPluginClientToolSet m_toolSet;

    /// <summary>
    /// The channel this visualizer was initialized for; each command is sent to this channel alone.
    /// </summary>
    private Guid m_Channel;
    public override DrawingVisual Visual => m_drawingVisual;

    public HeatMapVisualizer(Guid plugUid) : base(plugUid) { }

    public override void Initialize(Guid channel, IPluginClientToolSet toolSet, IPluginVisualizerSet visorSet)
    {
        m_toolSet = toolSet;
        m_Channel = channel;
        base.Initialize(channel, toolSet, visorSet);
        DrawPanel.AddVisual(m_drawingVisual);

        PluginVisualizerParams param = visorSet.VisualizeParams;
        // When no params exist yet, defaults are created and stored back into the visualizer set,
        // so the handlers and later reads share one object.
        if (param.ParamsRef == null)
        {
            param.ParamsRef = HeatMapVisualizerParams.Create();
        }

        m_Param = (HeatMapVisualizerParams)param.ParamsRef;
        
        // The saved scheme and scale are sent before the menu is built. These calls need only
        // m_toolSet and m_Channel, which are already set above.
        OnColorSchemeChange(m_Param.ColorScheme);
        OnChangeScaleType(m_Param.ScaleType);

        AddMenuItems();

        // Sent last, and sent even when showing is off, so the plugin receives the saved show
        // state either way.
        OnChangeShowHeatMap(m_Param.IsShowHeatMap);
    }

    private void AddMenuItems()
    {
        // Every item uses the plugin group and the order value Int32.MaxValue - 1; the submenu's
        // layout comes from the order of the Items.Add calls below.
        MenuAction miHeatMapRoot = new MenuAction(MenuActionGroups.PluginGroup, Int32.MaxValue - 1)
        {
            Header = Strings.Plugins.HeatMaps.HeatMapOnScreenMessage,
            IsPlugin = true
        };

        m_miShow = new MenuAction(MenuActionGroups.PluginGroup, Int32.MaxValue - 1)
        {
            IsImage = true,
            PathImage = PathIconDictionary.GetTemplateByName("HeatMap24Px"),
            IsCheckable = true,
            IsPlugin = true,
            Header = Strings.Plugins.HeatMaps.ShowHeatMapMenuItem,
            IsChecked = m_Param.IsShowHeatMap,
            Command = new RelayCommand(OnShow)
        };

        // The three color scheme items behave as a radio group only through their handlers, each
        // of which checks its own item and clears the other two. Their initial check marks come
        // from the saved params.
        m_miColorSchemeBlueGreenYellowRed = new MenuAction(MenuActionGroups.PluginGroup, Int32.MaxValue - 1)
        {
            IsImage = true,
            PathImage = PathIconDictionary.GetTemplateByName("HeatMap24Px"),
            IsCheckable = true,
            IsPlugin = true,
            Header = Strings.Plugins.HeatMaps.ColorScheme + ": " + Strings.Plugins.HeatMaps.BlueGreenYellowRedColorType,
            IsChecked = m_Param.ColorScheme == ImageColorScheme.BlueGreenYellowRed,
            Command = new RelayCommand(OnColorSchemeBlueGreenYellowRed)
        };

        m_miColorSchemeBlueRed = new MenuAction(MenuActionGroups.PluginGroup, Int32.MaxValue - 1)
        {
            IsImage = true,
            PathImage = PathIconDictionary.GetTemplateByName("HeatMap24Px"),
            IsCheckable = true,
            IsPlugin = true,
            Header = Strings.Plugins.HeatMaps.ColorScheme + ": " + Strings.Plugins.HeatMaps.BlueRedColorType,
            IsChecked = m_Param.ColorScheme == ImageColorScheme.BlueRed,
            Command = new RelayCommand(OnColorSchemeBlueRed)
        };

        m_miColorSchemeVioletYellow = new MenuAction(MenuActionGroups.PluginGroup, Int32.MaxValue - 1)
        {
            IsImage = true,
            PathImage = PathIconDictionary.GetTemplateByName("HeatMap24Px"),
            IsCheckable = true,
            IsPlugin = true,
            Header = Strings.Plugins.HeatMaps.ColorScheme + ": " + Strings.Plugins.HeatMaps.VioletYellowColorType,
            IsChecked = m_Param.ColorScheme == ImageColorScheme.VioletYellow,
            Command = new RelayCommand(OnColorSchemeVioletYellow)
        };

        // The scale items follow the same pattern: one of the three scale handlers sets its own
        // item and clears the others.
        m_miScaleTypeLin = new MenuAction(MenuActionGroups.PluginGroup, Int32.MaxValue - 1)
        {
            IsImage = true,
            PathImage = PathIconDictionary.GetTemplateByName("HeatMap24Px"),
            IsCheckable = true,
            IsPlugin = true,
            Header = Strings.Plugins.HeatMaps.ScLin,
            IsChecked = m_Param.ScaleType == Scale.Linear,
            Command = new RelayCommand(OnScaleTypeLinear)
        };

        m_miScaleTypeLog = new MenuAction(MenuActionGroups.PluginGroup, Int32.MaxValue - 1)
        {
            IsImage = true,
            PathImage = PathIconDictionary.GetTemplateByName("HeatMap24Px"),
            IsCheckable = true,
            IsPlugin = true,
            Header = Strings.Plugins.HeatMaps.ScLog,
            IsChecked = m_Param.ScaleType == Scale.Logarithmic,
            Command = new RelayCommand(OnScaleTypeLogarithmic)
        };

        m_miScaleTypeExp = new MenuAction(MenuActionGroups.PluginGroup, Int32.MaxValue - 1)
        {
            IsImage = true,
            PathImage = PathIconDictionary.GetTemplateByName("HeatMap24Px"),
            IsCheckable = true,
            IsPlugin = true,
            Header = Strings.Plugins.HeatMaps.ScExp,
            IsChecked = m_Param.ScaleType == Scale.Exponential,
            Command = new RelayCommand(OnScaleTypeExponential)
        };

        miHeatMapRoot.Items.Add(m_miShow);
        miHeatMapRoot.Items.Add(new Separator());
        miHeatMapRoot.Items.Add(m_miColorSchemeBlueGreenYellowRed);
        miHeatMapRoot.Items.Add(m_miColorSchemeBlueRed);
        miHeatMapRoot.Items.Add(m_miColorSchemeVioletYellow);
        miHeatMapRoot.Items.Add(new Separator());
        miHeatMapRoot.Items.Add(m_miScaleTypeLin);
        miHeatMapRoot.Items.Add(m_miScaleTypeLog);
        miHeatMapRoot.Items.Add(m_miScaleTypeExp);

        RegisterPluginMenuAction(miHeatMapRoot);
    }

    /// <summary>
    /// Reads the menu item's check state instead of toggling the flag, which lets ShowEvents set
    /// the check first and then call this with null.
    /// </summary>
    private void OnShow(object o)
    {
        m_Param.IsShowHeatMap = m_miShow.IsChecked;
        // Turning showing off only clears the local drawing and sends no command; turning it on
        // sends HeatMapChangeShowCommand(true). While the flag is false, ProcessEvent also ignores
        // incoming images.
        if (!m_Param.IsShowHeatMap)
        {
            Clear();
            return;
        }

        OnChangeShowHeatMap(m_Param.IsShowHeatMap);
    }

    /// <summary>
    /// Records the choice, moves the check mark and sends the command. For example, picking BlueRed
    /// leaves only BlueRed checked.
    /// </summary>
    private void OnColorSchemeBlueGreenYellowRed(object o)
    {
        m_Param.ColorScheme = ImageColorScheme.BlueGreenYellowRed;
        m_miColorSchemeBlueGreenYellowRed.IsChecked = true;
        m_miColorSchemeBlueRed.IsChecked = false;
        m_miColorSchemeVioletYellow.IsChecked = false;
        OnColorSchemeChange(ImageColorScheme.BlueGreenYellowRed);
    }

    private void OnColorSchemeBlueRed(object o)
    {
        m_Param.ColorScheme = ImageColorScheme.BlueRed;
        m_miColorSchemeBlueRed.IsChecked = true;
        m_miColorSchemeBlueGreenYellowRed.IsChecked = false;
        m_miColorSchemeVioletYellow.IsChecked = false;
        OnColorSchemeChange(ImageColorScheme.BlueRed);
    }

    private void OnColorSchemeVioletYellow(object o)
    {
        m_Param.ColorScheme = ImageColorScheme.VioletYellow;
        m_miColorSchemeVioletYellow.IsChecked = true;
        m_miColorSchemeBlueRed.IsChecked = false;
        m_miColorSchemeBlueGreenYellowRed.IsChecked = false;
        OnColorSchemeChange(ImageColorScheme.VioletYellow);
    }

    private void OnScaleTypeLinear(object o)
    {
        m_Param.ScaleType = Scale.Linear;
        m_miScaleTypeLin.IsChecked = true;
        m_miScaleTypeExp.IsChecked = false;
        m_miScaleTypeLog.IsChecked = false;
        OnChangeScaleType(Scale.Linear);
    }

    private void OnScaleTypeLogarithmic(object o)
    {
        m_Param.ScaleType = Scale.Logarithmic;
        m_miScaleTypeLog.IsChecked = true;
        m_miScaleTypeExp.IsChecked = false;
        m_miScaleTypeLin.IsChecked = false;
        OnChangeScaleType(Scale.Logarithmic);
    }

    private void OnScaleTypeExponential(object o)
    {
        m_Param.ScaleType = Scale.Exponential;
        m_miScaleTypeExp.IsChecked = true;
        m_miScaleTypeLin.IsChecked = false;
        m_miScaleTypeLog.IsChecked = false;
        OnChangeScaleType(Scale.Exponential);
    }

    private void OnColorSchemeChange(ImageColorScheme colorScheme)
    {
        // Addressed by the HeatMapPlugin type's GUID with a one-element channel list, so the
        // command goes only to this visualizer's channel.
        var changeColorCommand = new HeatMapChangeColorSchemeCommand(colorScheme);

        m_toolSet.SendChannelsCommand(typeof(HeatMapPlugin).GUID, new List<Guid> { m_Channel }, changeColorCommand);
    }

    private void OnChangeShowHeatMap(bool showHeatMap)
    {
        var changeShowCommand = new HeatMapChangeShowCommand(showHeatMap);

        m_toolSet.SendChannelsCommand(typeof(HeatMapPlugin).GUID, new List<Guid> { m_Channel }, changeShowCommand);
    }

    private void OnChangeScaleType(Scale scaleType)
    {
        var changeScaleCommand = new HeatMapChangeScaleCommand(scaleType);

        m_toolSet.SendChannelsCommand(typeof(HeatMapPlugin).GUID, new List<Guid> { m_Channel }, changeScaleCommand);
    }

    public override void ProcessEvent(Guid channelId, RawEvent chEv, bool isAlarm)
    {
        // Other event types, and heat-map events that arrive while showing is off, are ignored and
        // leave the current drawing unchanged.
        if (chEv is HeatMapShowOnScreenEvent heatMapShowOnScreenEvent && m_Param.IsShowHeatMap)
        {
            // The event bytes are decoded by System.Drawing. The stream, bitmap and drawing
            // context are all disposed after each event.
            using (MemoryStream memoryStream = new MemoryStream(heatMapShowOnScreenEvent.JpgImage))
            {
                using (Bitmap bitmap = new Bitmap(memoryStream))
                {
                    // RenderOpen discards what the visual held, so each event replaces the
                    // previous overlay instead of stacking on it.
                    using (DrawingContext drawInContext = m_drawingVisual.RenderOpen())
                    {
                        try
                        {
                            DrawHeatmapsResultOnScreen(bitmap, drawInContext);
                        }
                        finally
                        {
                            drawInContext.Close();
                        }
                    }
                }
            }
        }
    }

    private void DrawHeatmapsResultOnScreen(Bitmap drawThis, DrawingContext onThis)
    {
        // The overlay is drawn at half opacity.
        onThis.PushOpacity(0.5);
        // The image is stretched to the panel's current size without keeping its aspect. A 320x240
        // heat map on a 1280x720 panel is scaled 4 times horizontally and 3 times vertically.
        Rect bound = new Rect(0, 0, DrawPanel.PanelWidth, DrawPanel.PanelHeight);

        if (drawThis == null)
        {
            return;
        }

        // Converted to a WPF BitmapSource because DrawingContext.DrawImage takes an ImageSource,
        // not a System.Drawing Bitmap.
        BitmapSource bmp = BitmapImageUtils.BitmapSourceFromBitmap(drawThis);
        onThis.DrawImage(bmp, bound);

        onThis.PushOpacity(1.0);
    }

    public override void Clear()
    {
        // Opening and closing a render context with nothing drawn leaves the visual empty.
        m_drawingVisual.RenderOpen().Close();
    }

    protected override void ShowEvents()
    {
        // The check is set first because OnShow reads the flag from the menu item; the result is
        // that showing turns on and the show command is sent.
        m_miShow.IsChecked = true;

        OnShow(null);
    }
}
