/*
 * Move action type with GUI priority 3, with IsContinious fixed at true like the other move types.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	[Gardalor.Action_.ActionGUILocalizedName("Common.JoystickDefinitions.MoveDownJoystickAction")]
	[ActionGUIPriority(3)]
	public class MoveDownActionType : MoveActionTypeBase
	{
		public override bool IsContinious { get { return true; } }
	}
}
