/*
 * Attribute holding one integer GUI priority given to each action type.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	public class ActionGUIPriority : Attribute
	{
		public readonly int Priority;

		public ActionGUIPriority(int priority)
		{
			Priority = priority;
		}
	}
}
