/// <summary>
/// Creates a disposable write session scope for a given interval.
/// </summary>
internal interface IWriteSessionFactory
{
	IWriteSessionScope CreateWriteSession(double interval);
}
