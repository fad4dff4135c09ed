using System;
using System.Windows.Controls;
using System.Windows.Data;
using Gardalor;
using Gardalor.Analysis.TrackerNS;
using Gardalor.Archiving;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using Strings = Localization.Strings;

/// <summary>
/// The people counter's live overlay: the channel's counts in and out (the totals of the archive's last counting
/// event, then the crossings as they come) and the frame rate when it is too low to count, in the viewer's panel.
/// </summary>
public class PeopleCountingVisualizer : PluginVisualiser
{
    private readonly PeopleCountViewModel _model = new PeopleCountViewModel();
    private PeopleCounterVisualizer _view;
    private long _in;
    private long _out;

    public PeopleCountingVisualizer(Guid analystPluginId)
        : base(analystPluginId)
    {
    }

    public override void Initialize(Guid channelId, IPluginClientToolSet pluginClientToolSet, IPluginVisualizerSet pluginVisualizerSet)
    {
        base.Initialize(channelId, pluginClientToolSet, pluginVisualizerSet);
        _view = new PeopleCounterVisualizer { DataContext = _model };
        var lines = new StackPanel();
        lines.Children.Add(BoundText(nameof(PeopleCountViewModel.InPeopleCount), Strings.Tracker.AutoSave.In + ": {0}"));
        lines.Children.Add(BoundText(nameof(PeopleCountViewModel.OutPeopleCount), Strings.Tracker.AutoSave.Out + ": {0}"));
        lines.Children.Add(BoundText(nameof(PeopleCountViewModel.WarningText), "{0}"));
        _view.ResizeToFitFinalLimiterPanel.Children.Add(lines);
        LoadTotals(pluginClientToolSet?.ArchiveEventsReader, channelId);
    }

    private static TextBlock BoundText(string property, string format)
    {
        var textBlock = new TextBlock();
        textBlock.SetBinding(TextBlock.TextProperty, new Binding(property) { StringFormat = format });
        return textBlock;
    }

    /// <summary>The totals of the channel's last counting event in the archive.</summary>
    private void LoadTotals(IArchiveEventsReader reader, Guid channelId)
    {
        if (reader != null)
        {
            try
            {
                var search = new SpecialEventsSearchParams(SelectedItemsStrict<Guid>.CreateStrictSelective(new[] { channelId }),
                    PeopleCountingResultSelector.EventTypeId, SelectedItems<EventCategories>.CreateAll(),
                    DateTime.MinValue, DateTime.UtcNow, false, 0, 1, null, null);
                var last = PeopleCountingResultSelector.GetCorrectResult(reader.FindSpecialEvents(search));
                if (last != null)
                {
                    _in = last.InCount;
                    _out = last.OutCount;
                    ShowCounts();
                }
            }
            catch (Exception e)
            {
                PeopleCountingClientSetup.LogManager?.LogException(e, "People counter: the totals of the archive could not be read");
            }
        }
    }

    public override void ProcessEvent(Guid channelId, RawEvent chEv, bool isAlarm)
    {
        if (chEv is PeopleCountingEvent totals)
        {
            _in = totals.InCount;
            _out = totals.OutCount;
            ShowCounts();
        }
        else if (chEv is PeopleCountingEventRealTimeEvent crossing)
        {
            _in += crossing.InCount;
            _out += crossing.OutCount;
            ShowCounts();
        }
        else if (chEv is PeopleCountingCriticalFpsEvent fps)
        {
            _model.WarningText = fps.IsCritical ? string.Format("{0:0.#} fps", fps.Fps) : string.Empty;
        }
    }

    private void ShowCounts()
    {
        _model.InPeopleCount = _in.ToString();
        _model.OutPeopleCount = _out.ToString();
    }

    protected override void ShowEvents()
    {
        if (_view != null && ControlsContrainer != null && !ControlsContrainer.Children.Contains(_view))
            ControlsContrainer.Children.Add(_view);
    }

    public override void Clear()
    {
        ControlsContrainer?.Children.Remove(_view);
    }

    public override void Release()
    {
        Clear();
        base.Release();
    }
}
