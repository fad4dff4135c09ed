/*
 * Keeps the limiter panel as wide as the visualizer by copying the new width on every size change.
 */
using System.Windows;

/// <summary>
/// Interaction logic for PeopleCounterVisualizer.xaml
/// </summary>
public partial class PeopleCounterVisualizer
{
    public PeopleCounterVisualizer()
    {
        this.InitializeComponent();
        SizeChanged += PeopleCounterVisualizerSizeChanged;
    }

    void PeopleCounterVisualizerSizeChanged(object sender, SizeChangedEventArgs e)
    {
        ResizeToFitFinalLimiterPanel.Width = e.NewSize.Width;
    }
}
