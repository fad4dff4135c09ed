/// <summary>
/// Opens an ITimeRangeProvider for a reading time given as a double.
/// </summary>
internal interface ITimeRangeFactory
{
    ITimeRangeProvider OpenTimeRange( double readingTime );
}
