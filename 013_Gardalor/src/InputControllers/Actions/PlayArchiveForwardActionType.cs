/*
 * Action type with GUI priority 10 that overrides IsContinious to return true rather than the base
 * false.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	[Gardalor.Action_.ActionGUILocalizedName("Common.JoystickDefinitions.PlayArchiveForwardJoystickAction")]
	[ActionGUIPriority(10)]
	public class PlayArchiveForwardActionType : ActionTypeBase
	{
		public override bool IsContinious { get { return true; } }
	}
}
