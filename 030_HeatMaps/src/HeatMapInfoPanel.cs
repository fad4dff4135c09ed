/*
 * Renders the report's parameters as white text on a black bitmap. GetReportNameInfo builds the
 * lines (channel name, time range, hours and optional weekdays). InvalidateInner sizes the bitmap
 * from them, draws and caches it, and SetParameters marks the cache stale when a different
 * parameter object arrives.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using Gardalor;
using Gardalor.Analysis;
using System.Drawing.Imaging;
using Localization;
using Strings = Localization.Strings;

public class HeatMapInfoPanel : BitmapPanelBase
{
    private readonly IPluginsConfigReader _configReader;
    private HeatMapParameters _state;
    private Size _curSize;

    public HeatMapInfoPanel(IPluginsConfigReader configReader, BitmapPanelBase baseProvider, HeatMapParameters state)
    {
        BaseProvider = baseProvider;
        _configReader = configReader;
        _state = state;
    }

    public void SetParameters(HeatMapParameters newstate)
    {
        // Compared by reference, so edited parameters must come as a new object to trigger a
        // redraw.
        if (newstate != null && newstate != _state)
        {
            _state = newstate;
            _invalidated = true;
        }
    }

    protected override Rectangle RenderBounds
    {
        get { return new Rectangle(0, 0, _curSize.Width, _curSize.Height); }
    }
    
    protected override void InvalidateInner()
    {
        string totalString = GetReportNameInfo();
        string[] lines = totalString.Split('\n');
        // The text ends with a line break, so Split leaves one empty trailing entry that is not
        // counted as a row.
        int numRows = lines.Length - 1;
        int numSymbols = StringSize(lines);
        // About 7 px per character of the longest line plus 8, and 14 px per row; four rows give a
        // height of 56.
        _curSize = new Size(numSymbols * 7 + 8, numRows * 14);
        Bitmap drawarea = new Bitmap(_curSize.Width, _curSize.Height);
        using (var g = Graphics.FromImage(drawarea))
        {
            g.Clear(Color.Black);
            g.DrawString(totalString, new Font("Lucida Console", 12, GraphicsUnit.Pixel), Brushes.White, 0, 4);
        }
        _cachedValue = drawarea;
        _invalidated = false;
    }

    private int StringSize(string[] lines)
    {
        int maxlength = 0;
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].Length > maxlength)
            {
                maxlength = lines[i].Length;
            }
        }
        return maxlength;
    }

    private string GetReportNameInfo()
    {
        var channeldescription = _configReader.FindChannel(_state.ChannelId);
        var culture = LocalizationManager.Instance.CurrentLanguage;
        StringBuilder result = new StringBuilder();
        result.Append(((ISecObjectOrChanelDescription)channeldescription).Name);
        result.AppendLine();
        result.Append(Strings.Plugins.HeatMaps.From);
        result.Append(" ");
        result.Append(_state.FromTime.ToLocalTime());
        result.AppendLine();
        result.Append(Strings.Plugins.HeatMaps.HoursTo);
        result.Append(" ");
        result.Append(_state.ToTime.ToLocalTime());
        result.AppendLine();
        result.Append(Strings.Plugins.HeatMaps.Hours);
        result.Append(_state.FromHour);
        result.Append(" - ");
        result.Append(_state.ToHour);
        result.AppendLine();
        if (_state.DaysOfWeek != null)
        {
            result.Append(Strings.Plugins.HeatMaps.DaysOfWeek + ": ");
            foreach (var day in _state.DaysOfWeek)
            {
                // Each day is cast to int as an index into the culture's abbreviated day names,
                // where 0 is Sunday.
                result.Append(culture.DateTimeFormat.AbbreviatedDayNames[(int)day]);
                result.Append(" ");
            }
            result.AppendLine();
        }
        return result.ToString();
    }
}
