/// <summary>
/// Queue of archive indexes with push and remove, plus a try-pop that also returns a list.
/// </summary>
internal interface IIndexQueue
{
	void Push(ArchiveIndex index);

	bool TryPop(out ArchiveIndex index, out System.Collections.Generic.List<ArchiveIndex> pending);

	void Remove(ArchiveIndex index);
}
