/*
 * Memberless action type with GUI priority 25 that inherits the false IsContinious.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	[Gardalor.Action_.ActionGUILocalizedName("Common.JoystickDefinitions.ArchiveStartStopAction")]
	[ActionGUIPriority(25)]
	public class ArchiveStartStopActionType : ActionTypeBase
	{
	}
}
