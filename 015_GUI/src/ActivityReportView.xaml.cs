using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Gardalor.GUI;
using Microsoft.Win32;

/// <summary>
/// The activity report's presentation (in its plainest form): each zone's graph (ActivityReportBuilder's points, a level
/// a zone, raised while the zone is active) over the report's time, and the report saved to an Excel file.
/// </summary>
public partial class ActivityReportView
{
    private static readonly Brush[] ZoneBrushes = { Brushes.RoyalBlue, Brushes.OrangeRed, Brushes.SeaGreen, Brushes.DarkViolet, Brushes.Goldenrod };
    private readonly ActivityReportViewModel _viewModel;

    public ActivityReportView(ActivityReportViewModel viewModel)
    {
        _viewModel = viewModel;
        InitializeComponent();
        viewModel.PropertyChanged += (s, e) => Draw();
    }

    private void Draw()
    {
        Graph.Children.Clear();
        var data = _viewModel.Data;
        if (data == null || data.Zones.Count == 0 || Graph.ActualWidth <= 0 || Graph.ActualHeight <= 0)
            return;
        double from = data.DateTimeFrom.ToLocalTime().Ticks;
        double span = Math.Max(1, data.DateTimeTo.ToLocalTime().Ticks - from);
        double level = Graph.ActualHeight / (data.Zones.Count * 2);
        int index = 0;
        foreach (var zone in data.Zones.Values)
        {
            var line = new Polyline { Stroke = ZoneBrushes[index % ZoneBrushes.Length], StrokeThickness = 2 };
            foreach (var point in zone.GraphPoints.OrderBy(p => p.Key))
                line.Points.Add(new Point((point.Key.Ticks - from) / span * Graph.ActualWidth, Graph.ActualHeight - (point.Value + 0.5) * level));
            Graph.Children.Add(line);
            var name = new TextBlock { Text = zone.Name, Foreground = line.Stroke };
            Canvas.SetLeft(name, 2);
            Canvas.SetTop(name, Graph.ActualHeight - (index * 2 + 2) * level);
            Graph.Children.Add(name);
            index++;
        }
    }

    private void Graph_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        Draw();
    }

    private void SaveButton_OnClick(object sender, RoutedEventArgs e)
    {
        var dialog = new SaveFileDialog { DefaultExt = ".xlsx", Filter = "Excel|*.xlsx" };
        if (dialog.ShowDialog() != true)
            return;
        try
        {
            _viewModel.SaveReport(dialog.FileName);
        }
        catch (Exception ex)
        {
            GUIcommon.ShowInfo(this, ex.Message);
        }
    }
}
