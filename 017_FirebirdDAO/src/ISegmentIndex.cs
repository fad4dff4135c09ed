/// <summary>
/// Maps archive parts to segment info, looks segments up by part or by media description, lists
/// records per description, and gets or replaces its segment cache.
/// </summary>
internal interface ISegmentIndex
{
	void AddSegment(ArchivePart part, SegmentInfo info);

	bool TryGetSegment(MediaDescription description, out SegmentInfo info);

	bool TryGetSegment(ArchivePart part, out SegmentInfo info);

	System.Collections.Generic.List<ArchiveRecord> GetSegments(MediaDescription description);

	SegmentCache GetCache();

	void SetCache(SegmentCache cache);
}
