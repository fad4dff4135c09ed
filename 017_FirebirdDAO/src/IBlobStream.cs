/// <summary>
/// Disposable writable byte stream with a settable position and length.
/// </summary>
internal interface IBlobStream : System.IDisposable
{
	long Position { get; set; }

	long Length { get; }

	void Write(byte[] buffer, int offset, int count);

	void SetLength(long length);
}
