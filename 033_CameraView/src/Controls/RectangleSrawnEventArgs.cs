/*
 * Carries the drag start point P1 and release point P2.
 */
namespace CameraView.Controls
{
    public class RectangleSrawnEventArgs : System.EventArgs
    {
        #region Properties

        public System.Windows.Point P1;
        public System.Windows.Point P2;

        #endregion
    }
}
