/*
 * Event arguments carrying one PointOfView value in a public field.
 */
using System;

namespace Gardalor.InputControllers
{
    public class PointOfViewEventArg : EventArgs
    {
	    public PointOfView PointOfView;

        public PointOfViewEventArg(PointOfView pov)
        {
	        PointOfView = pov;
        }
    }
}
