/*
 * Event arguments holding per-axis values; the caller's dictionary is stored as is, not copied, so
 * its later changes show through.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.InputControllers
{
    public class AxisStateChangedEventArg : EventArgs
    {
	    public Dictionary<InputControllerAxis, double> AxisValueMap;

        public AxisStateChangedEventArg(Dictionary<InputControllerAxis, double> axisValueMap)
        {
            AxisValueMap = axisValueMap;
        }
    }
}
