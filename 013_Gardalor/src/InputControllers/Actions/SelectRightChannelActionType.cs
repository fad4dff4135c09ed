/*
 * Channel-selection action type with GUI priority 20; its constructor hands isContinious to the
 * base, so each instance sets its own IsContinious.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	[Gardalor.Action_.ActionGUILocalizedName("Common.JoystickDefinitions.ChangeChannelSelectionRightJoystickAction")]
	[ActionGUIPriority(20)]
	public class SelectRightChannelActionType : SelectChannelActionType
	{
		public SelectRightChannelActionType(bool isContinious) : base(isContinious) { }
	}
}
