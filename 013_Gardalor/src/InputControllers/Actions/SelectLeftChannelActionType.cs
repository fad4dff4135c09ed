/*
 * Channel-selection action type with GUI priority 18; its constructor hands isContinious to the
 * base, so each instance sets its own IsContinious.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	[Gardalor.Action_.ActionGUILocalizedName("Common.JoystickDefinitions.ChangeChannelSelectionLeftJoystickAction")]
	[ActionGUIPriority(18)]
	public class SelectLeftChannelActionType : SelectChannelActionType
	{
		public SelectLeftChannelActionType(bool isContinious) : base(isContinious) { }
	}
}
