/*
 * Hands out per-channel index builders and an index searcher, saves structures and destroys a
 * channel.
 */
using System;
using Gardalor;

internal interface IIndexManager
{
    IIndexBuilder GetIndexBuilder(Guid channelID);

    IIndexSearcher GetIndexSearcher();

    void SaveStructures();

    void Destroy(Guid channelID);
}
