/*
 * Action type with GUI priority 22 that carries a preset order number, which stays settable after
 * construction.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	[Gardalor.Action_.ActionGUILocalizedName("Common.JoystickDefinitions.PresetJoystickAction")]
	[ActionGUIPriority(22)]
	public class PresetActionType : ActionTypeBase
	{
		private int _presetOrderNum = 0;
		public int PresetOrderNum { get { return _presetOrderNum; } set { _presetOrderNum = value; } }
		/// <summary>
		/// This is the only constructor, so code using new must pass a number, and the field's 0
		/// initializer is overwritten here.
		/// </summary>
		public PresetActionType(int presetNum) { _presetOrderNum = presetNum; }

	}
}
