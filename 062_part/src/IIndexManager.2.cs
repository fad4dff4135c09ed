/*
 * Contract that hands out per-channel index builders and a searcher, saves structures and destroys
 * a channel.
 */
using System;

interface IIndexManager
{
	IIndexBuilder GetIndexBuilder(Guid channelID);
	IIndexSearcher GetIndexSearcher();

	void SaveStructures();
	void Destroy(Guid channelID);
}
