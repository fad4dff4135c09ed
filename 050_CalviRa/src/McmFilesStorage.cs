using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Gardalor.Archiving;

namespace CalviRa
{
	/// <summary>
	/// Хранилище mcm файлов
	/// </summary>
	internal class McmFilesStorage : IMcmFilesStorage
	{
		#region Constructor

		private readonly IMcmFrameDecodingService _frameDecodingService;

		/// <summary>
		/// Инициализирует новый экземпляр <see cref="McmFilesStorage"/>.
		/// </summary>
		public McmFilesStorage(IMcmFrameDecodingService frameDecodingService)
		{
			if (frameDecodingService == null)
			{
				throw new ArgumentNullException(nameof(frameDecodingService));
			}

			_frameDecodingService = frameDecodingService;
		}

		#endregion Constructor

		/// <summary>
		/// Вызывается при попытке добавить файл с каналом, который уже открыт
		/// </summary>
		public event Action DublicateChannelFound;

		/// <summary>
		/// Добавляет файл в хранилище
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns>Если новый файл имеет каналы, которые уже есть в хранилище, то добавление не произойдет</returns>
		public bool TryAddFile(string fileName)
		{
			// Snapshot of every channel already stored, taken before the new file is opened, so a
			// file is compared only against earlier files.
			var allChannels = _mcmFilesInfo.SelectMany(x => x.TracksInfo).Select(y => y.ChannelId).ToList();
			var mcmFileInfo = new McmFileInfo(fileName);
			using (var player = new McmVideoPlayer(_frameDecodingService, fileName, true))
			{
				// One shared channel is enough to reject the whole file; nothing is stored and
				// only the event fires.
				var isDublicate = player.GetChannels().ToList().Find(channel => allChannels.Contains(channel.ChannelId)) != null;
				if (isDublicate)
				{
					DublicateChannelFound?.Invoke();					
					return false;
				}
				// Track numbers restart at 0 for each file and follow the player's channel order,
				// so the first channel is 0 and the third is 2.
				var number = 0;
				foreach (var channel in player.GetChannels())
				{
					// A channel counts as having sound only when its audio stream is present and
					// is not the empty archive position.
					var isSoudOn = channel.AudioStream != null && !channel.AudioStream.Equals(ArchivePos.Empty);
					var trackInfo = new McmTrackInfo(number, channel.GetChannelName(), channel.ChannelId, channel.ArchiveRotationMode, isSoudOn);
					mcmFileInfo.TracksInfo.Add(trackInfo);
					number++;
				}
				// The file is stored only once all its tracks are collected; any exception before
				// this leaves the storage unchanged.
				_mcmFilesInfo.Add(mcmFileInfo);
			}
			return true;
		}

		/// <summary>
		/// Удаляет файл из хранилища по имени
		/// </summary>
		/// <param name="fileName">Имя файла</param>
		public void DeleteFile(string fileName)
		{
			// Matches the whole path or the file's name (the channels tree names a file by its
			// name alone), never a part of a longer name.
			var find = _mcmFilesInfo.Find(info => info.FileName == fileName || Path.GetFileName(info.FileName) == fileName);
			if (find != null)
			{
				_mcmFilesInfo.Remove(find);
			}
		}

		public int FilesCount => _mcmFilesInfo.Count;

		public int ChannelsCount => _mcmFilesInfo.SelectMany(x => x.TracksInfo).Select(y => y.ChannelId).Count();

		public IEnumerable<McmFileInfo> Files => new ReadOnlyCollection<McmFileInfo>(_mcmFilesInfo);

		public IEnumerable<Guid> Channels => _mcmFilesInfo.SelectMany(x => x.TracksInfo).Select(y => y.ChannelId).ToList();

		private readonly List<McmFileInfo> _mcmFilesInfo = new List<McmFileInfo>();
	}
}
