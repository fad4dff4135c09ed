/*
 * Contract that turns a motion source into motion activity with double values.
 */
using HeatMaps.Logic;

public interface IMotionActivityBuilder
{
    #region methods

    MotionActivity<double> BuildMotionActivity(MotionSource source);

    #endregion methods
}
