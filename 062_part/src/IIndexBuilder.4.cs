/*
 * Takes index objects tagged with an object GUID, timestamp and channel; TryGetIndexes hands back
 * the same kinds of fields through ref parameters.
 */
using System;
using System.Collections.Generic;
public interface IIndexBuilder
{
	void PushObject(AbstractIndex abstractIndex, Guid objectGuid, DateTime timeStamp, Guid channelId);
	bool TryGetIndexes(ref List<int> quickIndexes, ref Guid objectGuid, ref DateTime timeStamp, ref Guid channelId);
}
