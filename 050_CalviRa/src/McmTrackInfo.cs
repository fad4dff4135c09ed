/*
 * Per-channel record of a track in an MCM file; every field is fixed at construction except
 * ChannelName, which stays writable.
 */
using Gardalor.Config;
using System;

namespace CalviRa
{
	/// <summary>
	/// Информация о треке: канале, имени канала и тд.
	/// </summary>
	public class McmTrackInfo
	{
		/// <summary>
		/// Zero-based position of the channel within its file, counted by McmFilesStorage while it
		/// adds the file.
		/// </summary>
		public readonly int ChannelNum;
		public readonly Guid ChannelId;
		public string ChannelName;
		public readonly RotationModes ArchiveRotationMode;
		/// <summary>
		/// True when the storage found an audio stream that is not ArchivePos.Empty.
		/// </summary>
		public readonly bool IsSoundOn;

		public McmTrackInfo(int channelNum, string channelName, Guid channelId, RotationModes archiveRotationMode, bool isSoundOn)
		{
			ChannelNum = channelNum;
			ChannelName = channelName;
			ChannelId = channelId;
			ArchiveRotationMode = archiveRotationMode;
			IsSoundOn = isSoundOn;
		}
	}
}
