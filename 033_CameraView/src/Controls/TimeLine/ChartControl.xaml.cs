/*
 * Declares two handler signatures, one for bound updates and one for time selection.
 */
namespace CameraView.Controls.TimeLine
{
    public delegate void UpdateBoundsEventHandler(object source, UpdateBoundsEventArgs args);
    public delegate void TimeSelectedEventHandler(object source, TimeSelectedEventArgs args);
}
