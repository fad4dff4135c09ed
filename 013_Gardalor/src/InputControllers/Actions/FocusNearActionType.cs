/*
 * Action type with GUI priority 7 that overrides IsContinious to return true, not the base false.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	[Gardalor.Action_.ActionGUILocalizedName("Common.JoystickDefinitions.FocusNearJoystickAction")]
	[ActionGUIPriority(7)]
	public class FocusNearActionType : ActionTypeBase
	{
		public override bool IsContinious
		{
			get
			{
				return true;
			}
		}
	}
}
