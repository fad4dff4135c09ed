/*
 * Opens the schedule wizard as a modal dialog owned by the currently active window, using an
 * action host created for the channel id. It returns the wizard's Result once the dialog closes.
 */
using System;
using Gardalor.Action_;
using Gardalor.GUI;

namespace Configurator.TabAutomation.TabSchedule
{
	internal class ScheduleWizardProvider : IScheduleWizardProvider
	{
		/// <summary>
		/// A null initScheduledTask means a new task is being created, as
		/// ScheduledTaskSettingsVm.AddScheduledTask does. Otherwise the wizard starts from the
		/// given task.
		/// </summary>
		public Gardalor.Schedule.ScheduledTask CreateScheduledTask(
			Guid secChannelId,
			Gardalor.Schedule.ScheduledTask initScheduledTask,
			IActionSettingsControlFactory actionSettingsControlFactory,
			Gardalor.Config.SecChannel secChannel,
			Gardalor.IPluginClientToolSet pluginClientToolSet)
		{
			var actionHost = ActionHostFactory.Create(secChannelId);
			var ownerWindow = GUIcommon.FindActiveWindow();
			var wizard = new ScheduleWizard(initScheduledTask, secChannel, actionHost, actionSettingsControlFactory, pluginClientToolSet)
				{
					Owner = ownerWindow
				};
			// Blocks until the wizard closes. Result is only read afterwards.
			wizard.ShowDialog();
			return wizard.Result;
		}
	}
}
