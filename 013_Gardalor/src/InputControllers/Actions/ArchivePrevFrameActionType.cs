/*
 * Memberless action type with GUI priority 13 that inherits the false IsContinious.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	[Gardalor.Action_.ActionGUILocalizedName("Common.JoystickDefinitions.ArchivePrevFrameJoystickAction")]
	[ActionGUIPriority(13)]
	public class ArchivePrevFrameActionType : ActionTypeBase
	{
	}
}
