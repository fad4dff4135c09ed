/*
 * Declares the handler signature for rectangle-drawn notifications, with a source and argument
 * object.
 */
using System.Windows;
using System.Windows.Controls;

namespace CameraView.Controls
{
    public delegate void RectangleDrawnEventhabdler(object source, RectangleSrawnEventArgs args);
}
