/*
 * Declares two delegate types for handlers that receive a source object plus either
 * TimeSelectedEventArgs or UpdateBoundsEventArgs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using SolveTro;
using CameraView;
using CameraView.Localization;
using System.Windows.Media.Effects;

namespace CameraView.Controls.TimeLine
{
    public delegate void TimeSelectedEventHandler(object source, TimeSelectedEventArgs args);

    public delegate void UpdateBoundsEventHandler(object source, UpdateBoundsEventArgs args);
}
