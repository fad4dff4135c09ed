using System;
using System.Windows;
using Gardalor.Analysis;
using HardHatDetection.Common;

/// <summary>
/// The hard-hat detector's channel settings: the heights of the smallest and of the largest person. It edits a copy
/// of the settings, CopySettings, which OK keeps (DialogResult true).
/// </summary>
public partial class HardHatSettingsWindow : Window
{
    public HardHatSettingsWindow(Guid channel, ChannelSpecificSettings settings, ISettingsHost settingsHost)
    {
        InitializeComponent();
        CopySettings = settings;
        MinHeightSlider.Value = Math.Round(settings.MinObjectSize.Height * 100);
        MaxHeightSlider.Value = Math.Round(settings.MaxObjectSize.Height * 100);
    }

    public ChannelSpecificSettings CopySettings { get; }

    private void OK_Click(object sender, RoutedEventArgs e)
    {
        double min = Math.Min(MinHeightSlider.Value, MaxHeightSlider.Value) / 100;
        double max = Math.Max(MinHeightSlider.Value, MaxHeightSlider.Value) / 100;
        var minSize = CopySettings.MinObjectSize;
        var maxSize = CopySettings.MaxObjectSize;
        CopySettings.MinObjectSize = new Rect(minSize.X, minSize.Y, minSize.Width, min);
        CopySettings.MaxObjectSize = new Rect(maxSize.X, maxSize.Y, maxSize.Width, max);
        DialogResult = true;
    }
}
