/// <summary>
/// Creates an archive session from a double value.
/// </summary>
internal interface ISessionFactory
{ // Метод
    IArchiveSession CreateSession(double p0);
}
