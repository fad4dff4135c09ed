/*
 * Memberless action type with GUI priority 12 that inherits the false IsContinious.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	[Gardalor.Action_.ActionGUILocalizedName("Common.JoystickDefinitions.ArchiveNextFrameJoystickAction")]
	[ActionGUIPriority(12)]
	public class ArchiveNextFrameActionType : ActionTypeBase
	{
	}
}
