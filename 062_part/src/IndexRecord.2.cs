/*
 * Holds the same four fields that IIndexBuilder.TryGetIndexes returns by reference.
 */
using System;
using System.Collections.Generic;
internal struct IndexRecord
{
	public List<int> Indexes;
	public Guid ChannelId;
	public DateTime Timestamp;
	public Guid ObjectGuid;
}
