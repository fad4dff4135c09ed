/*
 * Initialize hands a page its wizard, channel, action host, starting task and helpers. Apply takes
 * the task by ref, so it may replace the caller's reference.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.Action_;
using Gardalor.Schedule;

namespace Configurator.TabAutomation.TabSchedule
{
	public interface IScheduleWizardPage
	{
		void Initialize(ScheduleWizard parent, SecChannel chDef, IActionHost actionHost, ScheduledTask initTask, IActionSettingsControlFactory actionSettingsControlFactory, IPluginClientToolSet pluginClientToolSet);
		void Apply(ref ScheduledTask outTask);
	}
}
