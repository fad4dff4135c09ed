/// <summary>
/// Disposable session that opens date-filter readers by index and interval.
/// </summary>
internal interface IWriteSessionScope : System.IDisposable
{
	IDateFilterReader OpenWriter(int index, double interval);
}
