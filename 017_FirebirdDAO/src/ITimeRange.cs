/// <summary>
/// A time range given by its start and end times.
/// </summary>
internal interface ITimeRange
{
	System.DateTime StartTime { get; }

	System.DateTime EndTime { get; }
}
