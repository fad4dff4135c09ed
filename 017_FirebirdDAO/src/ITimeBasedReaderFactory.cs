/// <summary>
/// Creates a disposable reader scope for a given interval.
/// </summary>
interface ITimeBasedReaderFactory{
    IReaderScope CreateReaderScope (double interval);
}
