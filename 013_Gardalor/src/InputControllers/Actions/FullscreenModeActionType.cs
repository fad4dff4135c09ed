/*
 * Memberless action type with GUI priority 15 that inherits the false IsContinious.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	[Gardalor.Action_.ActionGUILocalizedName("Common.JoystickDefinitions.FullscreenModeJoystickAction")]
	[ActionGUIPriority(15)]
	public class FullscreenModeActionType : ActionTypeBase
	{
	}
}
