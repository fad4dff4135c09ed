/// <summary>
/// Disposable reader scope that creates deletion scopes from a count and an interval.
/// </summary>
interface IReaderScope : System.IDisposable{
    IDeletionScope CreateDeletionScope (int count, double interval);
}
