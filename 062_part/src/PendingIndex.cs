/*
 * Holds the same four values that IIndexBuilder.TryGetIndexes exchanges by reference.
 */
using Gardalor;
using System;
using System.Collections.Generic;

internal struct PendingIndex
{
    public List<int> QuickIndexes;

    public Guid ObjectGuid;

    public DateTime TimeStamp;

    public Guid ChannelId;
}
