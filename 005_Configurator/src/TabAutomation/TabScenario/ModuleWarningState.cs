/*
 * Warning kinds: three conditions, each in a plain form and a ForSecObject form.
 */
namespace Configurator.TabAutomation.TabScenario
{
	internal enum ModuleWarningState
	{
		AnalystNotEnabled,
		AnalystNotConfigured,
		MotionDetectorNotEnabled,
		AnalystNotEnabledForSecObject,
		AnalystNotConfiguredForSecObject,
		MotionDetectorNotEnabledForSecObject,
	}
}
