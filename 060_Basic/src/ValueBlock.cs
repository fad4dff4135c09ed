/// <summary>
/// Six unsigned 64-bit words held by value; FrameContext holds one as Block.
/// </summary>
public struct ValueBlock
{
	public ulong Word1;
	public ulong Word2;
	public ulong Word3;
	public ulong Word4;
	public ulong Word5;
	public ulong Word6;
}
