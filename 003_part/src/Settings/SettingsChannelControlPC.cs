using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Strings = Localization.Strings;

/// <summary>
/// The people counter's settings window with its live preview: the channel's frames with the counting line (a click
/// on the picture moves the nearer end of the line there), a person's size at the middle of the line, the counts of
/// the preview analyst, the objects its tracker follows and the frame-rate warning. The arrow button turns which way
/// across the line is entering. OK keeps the edited settings; closing the window drops them.
/// </summary>
public class SettingsChannelControlPC : Window, ISettingsChannelControl
{
    private readonly Image _frame = new Image { Stretch = Stretch.Fill };
    private readonly Canvas _overlay = new Canvas { Background = Brushes.Transparent, ClipToBounds = true };
    private readonly Line _line = new Line { Stroke = Brushes.Orange, StrokeThickness = 2 };
    private readonly Rectangle _cluster = new Rectangle { Stroke = Brushes.Yellow, StrokeThickness = 1 };
    private readonly TextBlock _counts = new TextBlock { Margin = new Thickness(4) };
    private readonly TextBlock _status = new TextBlock { Margin = new Thickness(4) };
    private readonly Button _direction = new Button { Margin = new Thickness(4), MinWidth = 40 };
    private WriteableBitmap _bitmap;
    private Size _clusterSize;
    private long _in;
    private long _out;
    private int _tracked;

    public event EventHandler ChannelSettingsChanged;

    public ChannelSettings Settings { get; private set; }

    public GeneralSettings GeneralSettings { get; private set; }

    public SettingsChannelControlPC()
    {
        Width = 800;
        Height = 600;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        Title = Strings.Tracker.Plugins.PCCountingPluginName;

        _overlay.Children.Add(_line);
        _overlay.Children.Add(_cluster);
        _overlay.MouseLeftButtonDown += OverlayMouseLeftButtonDown;
        _overlay.SizeChanged += (s, e) => DrawLine();
        var picture = new Grid { Background = Brushes.Black };
        picture.Children.Add(_frame);
        picture.Children.Add(_overlay);

        _direction.Click += DirectionClick;
        var ok = new Button { Content = "OK", IsDefault = true, Margin = new Thickness(4), MinWidth = 80 };
        ok.Click += (s, e) => DialogResult = true;
        var bar = new DockPanel();
        DockPanel.SetDock(ok, Dock.Right);
        bar.Children.Add(ok);
        bar.Children.Add(_direction);
        bar.Children.Add(_counts);
        bar.Children.Add(_status);

        var root = new DockPanel();
        DockPanel.SetDock(bar, Dock.Bottom);
        root.Children.Add(bar);
        root.Children.Add(picture);
        Content = root;
    }

    private AlertSettings Alert => Settings.Alerts[0];

    public void Init(Guid channelId, ChannelSettings settings, GeneralSettings generalSettings)
    {
        Settings = settings;
        GeneralSettings = generalSettings;
        _clusterSize = new Size(Alert.ObjWidth_PC, Alert.ObjHeight_PC);
        DrawLine();
        DrawCounts();
    }

    public void ShowFrame(int width, int height, int offset, int stride, byte[] pixels, int bpp)
    {
        if (_bitmap == null || _bitmap.PixelWidth != width || _bitmap.PixelHeight != height)
        {
            _bitmap = new WriteableBitmap(width, height, 96, 96, bpp == 32 ? PixelFormats.Bgr32 : PixelFormats.Bgr24, null);
            _frame.Source = _bitmap;
        }
        _bitmap.WritePixels(new Int32Rect(0, 0, width, height), pixels, stride, offset);
    }

    public void DrawClusterRes(Size clusterSize)
    {
        _clusterSize = clusterSize;
        DrawLine();
    }

    /// <summary>The counts come per frame: the window adds them up from its opening.</summary>
    public void DrawCountRes(int inCount, int outCount)
    {
        _in += inCount;
        _out += outCount;
        DrawCounts();
    }

    public void DrawTrackedObjects(int count)
    {
        _tracked = count;
        DrawCounts();
    }

    public void ShowFpsMessage(bool warning, double fps)
    {
        _status.Text = string.Format("{0:0.#} fps", fps);
        _status.Foreground = warning ? Brushes.Red : Brushes.Black;
    }

    private void DrawCounts()
    {
        _counts.Text = string.Format("{0}: {1}   {2}: {3}   ({4})", Strings.Tracker.AutoSave.In, _in,
            Strings.Tracker.AutoSave.Out, _out, _tracked);
        _direction.Content = Alert.IsFirstDirectionEnter_PeopleCounting ? "↓ ↑" : "↑ ↓";
    }

    /// <summary>The line and a person's box at its middle, in the overlay's pixels (the settings keep fractions).</summary>
    private void DrawLine()
    {
        if (Settings == null)
            return;
        double w = _overlay.ActualWidth, h = _overlay.ActualHeight;
        Point a = Alert.Points[0], b = Alert.Points[1];
        _line.X1 = a.X * w;
        _line.Y1 = a.Y * h;
        _line.X2 = b.X * w;
        _line.Y2 = b.Y * h;
        _cluster.Width = _clusterSize.Width * w;
        _cluster.Height = _clusterSize.Height * h;
        Canvas.SetLeft(_cluster, (a.X + b.X) / 2 * w - _cluster.Width / 2);
        Canvas.SetTop(_cluster, (a.Y + b.Y) / 2 * h - _cluster.Height / 2);
    }

    private void OverlayMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (Settings == null || _overlay.ActualWidth <= 0 || _overlay.ActualHeight <= 0)
            return;
        var p = e.GetPosition(_overlay);
        var point = new Point(p.X / _overlay.ActualWidth, p.Y / _overlay.ActualHeight);
        var points = Alert.Points;
        int nearer = (points[0] - point).Length <= (points[1] - point).Length ? 0 : 1;
        points[nearer] = point;
        DrawLine();
        ChannelSettingsChanged?.Invoke(this, EventArgs.Empty);
    }

    private void DirectionClick(object sender, RoutedEventArgs e)
    {
        Alert.IsFirstDirectionEnter_PeopleCounting = !Alert.IsFirstDirectionEnter_PeopleCounting;
        DrawCounts();
        ChannelSettingsChanged?.Invoke(this, EventArgs.Empty);
    }
}
