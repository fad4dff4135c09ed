/*
 * Abstract base for the move action types; it adds no members of its own.
 */
using System;
namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	public abstract class MoveActionTypeBase : ActionTypeBase
	{
		protected MoveActionTypeBase() { }
	}
}
