/*
 * Contract for building double-valued motion activity from a motion query.
 */
using HeatMaps.Logic;

public interface IMotionActivityProvider
{
    MotionActivity<double> CreateActivity(MotionQuery query);
}
