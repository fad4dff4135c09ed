/*
 * Contract for pushing objects into an index and reading back quick indexes, object id, time stamp
 * and channel through ref parameters.
 */
using System;
using System.Collections.Generic;

public interface IIndexBuilder
{
		void PushObject(AbstractIndex abstractIndex, Guid objectGuid, DateTime timeStamp, Guid channelId);
		bool TryGetIndexes(ref List<int> quickIndexes, ref Guid objectGuid, ref DateTime timeStamp, ref Guid channelId);
}
