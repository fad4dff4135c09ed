/// <summary>
/// Selects a time range from a list by time and tolerance, try-style.
/// </summary>
internal interface IItemSelector
{
	bool TryFindItem(System.Collections.Generic.List<ITimeRange> items, System.DateTime time, double tolerance, out ITimeRange item);
}
