/*
 * Gives out per-channel index builders and a searcher, saves structures and destroys a channel.
 */
using System;
using Gardalor;
using Gardalor.Analysis;
internal interface IIndexStore
{
	IIndexBuilder GetIndexBuilder(Guid channelID);

	IIndexSearcher GetIndexSearcher();

	void SaveStructures();

	void Destroy(Guid channelID);
}
