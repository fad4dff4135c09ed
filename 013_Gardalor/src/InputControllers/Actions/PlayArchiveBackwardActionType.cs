/*
 * Action type with GUI priority 11 that overrides IsContinious to return true rather than the base
 * false.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	[Gardalor.Action_.ActionGUILocalizedName("Common.JoystickDefinitions.PlayArchiveBackwardJoystickAction")]
	[ActionGUIPriority(11)]
	public class PlayArchiveBackwardActionType : ActionTypeBase
	{
		public override bool IsContinious { get { return true; } }
	}
}
