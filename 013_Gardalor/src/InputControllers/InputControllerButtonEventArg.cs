/*
 * Event arguments holding a single readonly integer button code.
 */
using System;

namespace Gardalor.InputControllers
{
    public class InputControllerButtonEventArg : EventArgs
    {
		public readonly int Code; 

		public InputControllerButtonEventArg(int code) { Code = code; }
    }
}
