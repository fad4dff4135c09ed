/*
 * Builds a ScheduledTask for a channel, given both as Guid and as SecChannel, from a starting task
 * using the given factory and plugin tools.
 */
using System;
using Gardalor;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.Schedule;

namespace Configurator.TabAutomation.TabSchedule
{
	internal interface IScheduleWizardProvider
	{
		ScheduledTask CreateScheduledTask(Guid secChannelId, ScheduledTask initScheduledTask, IActionSettingsControlFactory actionSettingsControlFactory, SecChannel secChannel, IPluginClientToolSet pluginClientToolset);
	}
}
