/// <summary>
/// Disposable reader that returns byte arrays by count from a movable position.
/// </summary>
internal interface IBufferedReader : System.IDisposable
{
	long Position { get; set; }

	long Length { get; }

	byte[] ReadBytes(int count);
}
