/*
 * Action type with GUI priority 6 that overrides IsContinious to return true, not the base false.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	[Gardalor.Action_.ActionGUILocalizedName("Common.JoystickDefinitions.FocusFarJoystickAction")]
	[ActionGUIPriority(6)]
	public class FocusFarActionType : ActionTypeBase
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
