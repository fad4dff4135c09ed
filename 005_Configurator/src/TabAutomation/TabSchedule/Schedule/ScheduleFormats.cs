/// <summary>
/// The formats that the daily schedule's description writes its time with: the same time and local date-and-time
/// formats that the weekly and monthly descriptions take from Configurator.Properties.Resources.
/// </summary>
internal static class ScheduleFormats
{
    public const string MinutesSeconds = Configurator.Properties.Resources.LongTime_format;

    public const string TimeFormat = Configurator.Properties.Resources.DateAndTime_format;
}
