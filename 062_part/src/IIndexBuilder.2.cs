/*
 * Contract for pushing an object's index kind, id, timestamp and channel, with a Try-style read
 * that exchanges the same values through ref parameters.
 */
using System;
using System.Collections.Generic;

public interface IIndexBuilder
	{
		void PushObject(IndexKind abstractIndex, Guid objectGuid, DateTime timeStamp, Guid channelId);

		bool TryGetIndexes(ref List<int> quickIndexes, ref Guid objectGuid, ref DateTime timeStamp, ref Guid channelId);
	}
