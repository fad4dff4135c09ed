/*
 * Channel-selection action type with GUI priority 21; its constructor hands isContinious to the
 * base, so each instance sets its own IsContinious.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	[Gardalor.Action_.ActionGUILocalizedName("Common.JoystickDefinitions.ChangeChannelSelectionDownJoystickAction")]
	[ActionGUIPriority(21)]
	public class SelectDownChannelActionType : SelectChannelActionType
	{
		public SelectDownChannelActionType(bool isContinious) : base(isContinious) { }
	}
}
