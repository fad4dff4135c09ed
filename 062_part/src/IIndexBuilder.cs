/*
 * Contract for pushing an index with object, time and channel identifiers; TryGetIndexes returns a
 * bool and fills its ref arguments.
 */
using System;
using System.Collections.Generic;

public interface IIndexBuilder
{
    void PushObject(AbstractIndex abstractIndex, Guid objectGuid, DateTime timeStamp,
                    Guid channelId);

    bool TryGetIndexes(ref List<int> quickIndexes, ref Guid objectGuid, ref DateTime timeStamp, ref Guid channelId);
}
