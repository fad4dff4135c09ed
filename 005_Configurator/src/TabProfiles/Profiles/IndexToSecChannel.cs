/*
 * Pairs a channel with a position index; the index can be reassigned, the channel cannot.
 */
using System;
using Gardalor.Config;

namespace Configurator.TabProfiles.Profiles
{
	internal class IndexToSecChannel
	{
		public IndexToSecChannel(int index, SecChannel secChannel)
		{
			Index = index;
			SecChannel = secChannel;
		}

		public int Index { get; set; }

		public SecChannel SecChannel { get; }
	}
}
