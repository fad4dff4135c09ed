using System.Windows.Controls;

namespace Gardalor.GUI
{
    /// <summary>What a viewer hands a plug-in visualizer: where to draw, where to put its controls and its saved parameters.</summary>
    public interface IPluginVisualizerSet
    {
        IDrawingPanel DrawingPanel { get; }

        /// <summary>The panel beside the picture for the visualizer's own controls.</summary>
        Canvas ControlsContainer { get; }

        /// <summary>The visualizer's parameters, kept by the viewer between sessions of the visualizer.</summary>
        PluginVisualizerParams VisualizeParams { get; }
    }

}
