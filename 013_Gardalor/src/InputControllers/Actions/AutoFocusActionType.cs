/*
 * Memberless action type with GUI priority 8 that inherits the false IsContinious.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	[Gardalor.Action_.ActionGUILocalizedName("Common.JoystickDefinitions.AutoFocusJoystickAction")]
	[ActionGUIPriority(8)]
	public class AutoFocusActionType : ActionTypeBase
	{
	}
}
