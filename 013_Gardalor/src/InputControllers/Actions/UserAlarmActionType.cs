/*
 * Memberless action type with GUI priority 17 that inherits the false IsContinious.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	[Gardalor.Action_.ActionGUILocalizedName("Common.JoystickDefinitions.UserAlarmJoystickAction")]
	[ActionGUIPriority(17)]
	public class UserAlarmActionType : ActionTypeBase
	{
	}
}
