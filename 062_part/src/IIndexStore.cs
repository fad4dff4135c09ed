/*
 * Internal store handing out per-channel index builders and a searcher, saving structures, and
 * destroying channels.
 */
using System;

internal interface IIndexStore
	{
		IIndexBuilder GetIndexBuilder(Guid channelID);

		IIndexSearcher GetIndexSearcher();

		void SaveStructures();

		void Destroy(Guid channelID);
	}
