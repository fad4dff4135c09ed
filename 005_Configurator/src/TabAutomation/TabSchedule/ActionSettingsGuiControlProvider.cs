/*
 * Asks the action settings factory for a settings control for an action and returns it as a
 * UIElement.
 */
using System;
using System.Windows;
using Gardalor.Action_;

namespace Configurator.TabAutomation.TabSchedule
{
	internal class ActionSettingsGuiControlProvider
	{
		private readonly IActionSettingsControlFactory _actionSettingsControlFactory;

		public ActionSettingsGuiControlProvider(IActionSettingsControlFactory actionSettingsControlFactory)
		{
			if (actionSettingsControlFactory == null)
			{
				throw new ArgumentNullException("actionSettingsControlFactory");
			}

			_actionSettingsControlFactory = actionSettingsControlFactory;
		}

		public UIElement GetGuiControlForAction(IAction action)
		{
			try
			{
				// The factory's result must be a UIElement, or the cast throws.
				return (UIElement)_actionSettingsControlFactory.CreateSettingsControlFor(action);
			}
			catch (SettingsControlNotFoundException)
			{
				// Having no settings control for the action gives null instead of an exception.
				// Other exceptions still propagate.
				return null;
			}
		}
	}
}
