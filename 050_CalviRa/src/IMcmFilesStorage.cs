/*
 * Declares the contract for a service that holds MCM file information and the channel ids they
 * provide. It can add or delete files and raises an event when a duplicate channel is found.
 */
using System;
using System.Collections.Generic;
using Gardalor;

namespace CalviRa
{
	internal interface IMcmFilesStorage : IService
	{
		event Action DublicateChannelFound;

		IEnumerable<McmFileInfo> Files { get; }

		int FilesCount { get; }

		int ChannelsCount { get; }

		IEnumerable<Guid> Channels { get; }

		void DeleteFile(string fileName);

		bool TryAddFile(string fileName);

	}
}
