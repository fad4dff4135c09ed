/*
 * Carries the DynamicGrid built for the chosen grid type.
 */
namespace CameraView.Grids
{
    public class GridSelectedEventAgrs : System.EventArgs
    {
        #region Properties

        public DynamicGrid Grid;

        #endregion
    }
}
