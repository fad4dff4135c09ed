/*
 * Declares the delegate type for handlers that receive a source object and a
 * RectangleSrawnEventArgs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;


namespace CameraView.Controls
{
    public delegate void RectangleDrawnEventhabdler(object source, RectangleSrawnEventArgs args);
}
