/*
 * Channel-selection action type with GUI priority 19; its constructor hands isContinious to the
 * base, so each instance sets its own IsContinious.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	[Gardalor.Action_.ActionGUILocalizedName("Common.JoystickDefinitions.ChangeChannelSelectionUpJoystickAction")]
	[ActionGUIPriority(19)]
	public class SelectUpChannelActionType : SelectChannelActionType
	{
		public SelectUpChannelActionType(bool isContinious) : base(isContinious) { }
	}
}
