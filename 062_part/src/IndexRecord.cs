using System;
using System.Collections.Generic;

/// <summary>
/// Bundles the same four values that IIndexBuilder.TryGetIndexes returns by reference.
/// </summary>
internal struct IndexRecord
{
	public List<Int32> QuickIndexes;
	public Guid ObjectGuid;
	public DateTime TimeStamp;
	public Guid ChannelId;
}
