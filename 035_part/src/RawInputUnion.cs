/*
 * Overlays three views at offset zero, so the same bytes read as a byte block, the word payload,
 * or a word block.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit)]
internal struct RawInputUnion
{
	[FieldOffset(0)]
	internal RawByteBlock ByteView;

	[FieldOffset(0)]
	internal RawInputPayload WordView;

	[FieldOffset(0)]
	internal RawWordBlock DWordView;
}
