/*
 * Abstract serializable root of action types; IsContinious is false unless a subclass overrides
 * it.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	public abstract class ActionTypeBase
	{
		protected ActionTypeBase() { }

		public virtual bool IsContinious
		{
			get { return false; }
		}
	}
}
