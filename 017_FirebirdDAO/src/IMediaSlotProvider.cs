/// <summary>
/// Returns a media slot, either from a call without arguments or by index.
/// </summary>
internal interface IMediaSlotProvider
{
	MediaSlot GetSlot();

	MediaSlot GetSlot(int index);
}
