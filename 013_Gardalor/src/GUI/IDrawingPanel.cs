using System;
using System.Windows;
using System.Windows.Media;

namespace Gardalor.GUI
{
    /// <summary>
    /// The surface over a video picture that a plug-in visualizer draws on.
    /// </summary>
    public interface IDrawingPanel
    {
        /// <summary>Size of the drawing surface, in the units the visuals are drawn in.</summary>
        double PanelWidth { get; }
        double PanelHeight { get; }

        /// <summary>Puts a visual on the surface, above the picture.</summary>
        void AddVisual(Visual visual);

        /// <summary>Takes every plug-in visual off the surface.</summary>
        void ClearVisual();

        /// <summary>The element that shows the picture and the visuals, e.g. to take a snapshot of it.</summary>
        FrameworkElement GetDrawSurface();

        /// <summary>The viewer holding the panel was selected (true) or left (false).</summary>
        event Action<bool> SelectionChanged;

        /// <summary>An archive frame has just been shown on the panel.</summary>
        event Action ArchiveFrameVisualized;
    }
}
