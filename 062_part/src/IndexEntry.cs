/*
 * Holds quick indexes together with the object, timestamp and channel they belong to.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal struct IndexEntry
	{
		public List<int> QuickIndexes;

		public Guid ObjectGuid;

		public DateTime TimeStamp;

		public Guid ChannelId;
	}
