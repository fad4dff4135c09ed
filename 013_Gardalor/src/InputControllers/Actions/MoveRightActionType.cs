/*
 * Move action type with GUI priority 2, with IsContinious fixed at true like the other move types,
 * not the base false.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	[Gardalor.Action_.ActionGUILocalizedName("Common.JoystickDefinitions.MoveRightJoystickAction")]
	[ActionGUIPriority(2)]
	public class MoveRightActionType : MoveActionTypeBase
	{
		public override bool IsContinious { get { return true; } }
	}
}
