/*
 * Streams an update file to the client in chunks. Validation finds the file path for the requested
 * update type, and initialization opens that file. Each preparation step reads up to 128 KiB,
 * copies the bytes into a fresh array and queues them as a chunk that carries its offset and the
 * total file size. The work-done flag is set once a read returns zero bytes.
 */
using System;
using System.IO;

using Gardalor.Queues;
using Gardalor.Util;

namespace Gardalor.ClientServer
{
	/// <summary>
	/// Обрабатывает запросы: <see cref="DownloadUpdateRequest"/>
	/// </summary>
	[RequestProcessorRegInfo(NeedAuth = false, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
	internal class DownloadUpdateRequestProcessor : StreamedRequestProcessor<DownloadUpdateRequest, FileChunk>
	{
		public override string ToString()
		{
			return "DownloadUpdateRequestProcessor";
		}

		// Maximum chunk size.
		private const int MaxChunkSize = 0x20000;

		/// <summary>
		/// Current position in file.
		/// </summary>
		private int _curOffset;

		/// <summary>
		/// Temporal read buffer.
		/// </summary>
		private byte[] _readBuf;

		/// <summary>
		/// File path.
		/// </summary>
		private string _filePath;
		
		/// <summary>
		/// File being read.
		/// </summary>
		private FileStream _fs;

		/// <summary>
		/// Frame queue.
		/// </summary>
		private readonly DataQueue<FileChunk> _queue;

		/// <summary>
		/// Work done state flag. 
		/// </summary>
		private bool _workDone;

		public DownloadUpdateRequestProcessor() : base()
		{
			_queue = new DataQueue<FileChunk>(DataQueueSize);
			// Exposes the queue filled below through the inherited queueReader field, so the
			// enqueued chunks are what the base class reads out.
			queueReader = _queue;
			MaxSentObjects = 2;
		}

		/// <summary>
		/// Relies on _filePath having been set by _ValidateRequestSafe; an empty file is rejected,
		/// so every successful stream yields at least one chunk.
		/// </summary>
		protected override void _Initialize(DownloadUpdateRequest request)
		{
			_fs = new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
			if (_fs.Length < 1)
				throw new GardalorException("Размер файла равен нулю.");

			_readBuf = new byte[MaxChunkSize];
		}

		protected override void _PrepareDataForSending(DownloadUpdateRequest request)
		{
			var bytesRead = _fs.Read(_readBuf, 0, MaxChunkSize);

			if (bytesRead == 0)
			{
				_workDone = true;
				return;
			}

			// Copied into a new array because _readBuf is reused on the next read while the queued
			// chunk may still be waiting to be sent.
			var buf = new byte[bytesRead];
			Buffer.BlockCopy(_readBuf, 0, buf, 0, bytesRead);

			var chunk = new FileChunk
			{
				Chunk = buf,
				FileSize = _fs.Length,
				Offset = _curOffset
			};

			// Example: a 300,000-byte file gives chunks at offsets 0, 131072 and 262144, and the
			// last one holds 37,856 bytes.
			_curOffset += bytesRead;

			_queue.Enqueue(chunk);
		}

		protected override bool _WorkDone
		{
			get { return _workDone; }
		}

		protected override void _Release()
		{
			_fs?.Close();
		}

		protected override Exception _ValidateRequestSafe(DownloadUpdateRequest request)
		{
			_filePath = ClientVersionSource.GetProgramPath(request.UpdateType);
			return string.IsNullOrEmpty(_filePath)
						? new ServerRequestErrorException(Localization.Strings.Common.MsgFileNotExists)
						: null;
		}
	}
}
