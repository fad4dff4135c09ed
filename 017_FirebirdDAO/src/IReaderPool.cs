/// <summary>
/// Rents media reader handles, optionally within a timeout in milliseconds.
/// </summary>
internal interface IReaderPool
{
    MediaReaderHandle Rent();
    MediaReaderHandle Rent(int timeoutMs);
}
