/// <summary>
/// Holds four 16-bit words followed by two 32-bit words; the third word is private and read-only.
/// </summary>
internal struct RawInputPayload
{
	public ushort Word0;

	public ushort Word1;

	private readonly ushort Word2;

	public ushort Word3;

	public uint DWord0;

	public uint DWord1;
}
