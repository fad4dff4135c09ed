/// <summary>
/// Two fixed intervals in milliseconds: thirty seconds and five seconds.
/// </summary>
internal static class ArchiveTimingConstants
{
	public const double LongIntervalMs = 30000.0;

	public const double ShortIntervalMs = 5000.0;
}
