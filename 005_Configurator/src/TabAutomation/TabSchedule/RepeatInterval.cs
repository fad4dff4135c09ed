/*
 * Repeat units for a schedule; the default value 0 is Once.
 */
namespace Configurator.TabAutomation.TabSchedule
{
	internal enum RepeatInterval
	{
		Once,
		ByMonths,
		ByWeeks,
		ByDays,
		ByHours,
		ByMinutes,
		BySeconds
	}
}
