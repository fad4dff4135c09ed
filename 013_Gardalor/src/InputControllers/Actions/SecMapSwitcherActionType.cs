/*
 * Action type with GUI priority 24 that carries a template order number, which stays settable
 * after construction through its property.
 */
using System;

namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	[Gardalor.Action_.ActionGUILocalizedName("Common.JoystickDefinitions.SecMapSwitcherJoystickAction")]
	[ActionGUIPriority(24)]
	public class SecMapSwitcherActionType : ActionTypeBase
	{
		private int _templateOrderNum = 0;
		public int TemplateOrderNum { get { return _templateOrderNum; } set { _templateOrderNum = value; } }
		/// <summary>
		/// This is the only constructor, so code using new must pass a number, and the field's 0
		/// initializer is overwritten here.
		/// </summary>
		public SecMapSwitcherActionType(int templateOrderNum) { _templateOrderNum = templateOrderNum; }
	}
}
