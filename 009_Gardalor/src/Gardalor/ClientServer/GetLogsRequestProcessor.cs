/*
 * Sends the server's log directory to an authorized client as a zip archive. Initialization starts
 * a background thread that zips the directory into a fixed file in the temp folder and records its
 * progress in _workStatus under _lockObj. Each read of _WorkDone does one of two things: while the
 * archive is being prepared, it waits 100 ms and queues the current status; once the archive is
 * ready, it reads the next 256 KiB and queues a packet with its offset and a last-packet flag.
 * Release closes the file and aborts the thread, and the finalizer also aborts the thread.
 */
using System;
using System.Threading;
using System.IO;
using Ionic.Zip;
using Ionic.Zlib;
using Gardalor.Config;
using Gardalor.Util;
using Gardalor.Queues;

namespace Gardalor.ClientServer
{
	/// <summary>
	/// Обрабатывает запросы: <see cref="GetLogsRequest"/>
	/// </summary>
	[RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
	internal class GetLogsRequestProcessor : StreamedRequestProcessor<GetLogsRequest, object>
	{
		public override string ToString()
		{
			return "GetLogsRequestProcessor";
		}

		/// <summary>
		/// Объект-аутентификатор.
		/// </summary>
		private readonly IAuthorizator _authorizator;

		/// <summary>
		/// Очередь пакетов.
		/// </summary>
		private DataQueue<object> _queue;

		/// <summary>
		/// Поток, готовящий ответ.
		/// </summary>
		private Thread _workThread;

		/// <summary>
		/// Объект блокировки.
		/// </summary>
		private readonly object _lockObj;

		/// <summary>
		/// Статус обработки запроса.
		/// </summary>
		private GetLogsRequest.Status _workStatus;

		/// <summary>
		/// Произошла ошибка.
		/// </summary>
		private volatile bool _errorOccured;

		/// <summary>
		/// Последний пакет отправлен.
		/// </summary>
		private bool _lastSent;

		/// <summary>
		/// Файл, в к-ый сохранён результат.
		/// </summary>
		private FileStream _fs;
		
		public GetLogsRequestProcessor(IAuthorizator authorizator)
		{
			_lockObj = new object();
			_authorizator = authorizator;
			MaxSentObjects = 5;
			_queue = new DataQueue<object>(DataQueueSize);
			queueReader = _queue;
		}

		/// <summary>
		/// Подготовка логов в отдельном потоке.
		/// </summary>
		private void DoWork()
		{
			// Any exit other than a successful save falls through to the Error status at the end,
			// including a failure while deleting an old archive.
			try
			{
				lock (_lockObj)
				{
					_workStatus = GetLogsRequest.Status.Preparing;
				}

				// _WorkDone rebuilds this same path to open the archive, so the two must stay in
				// sync.
				string fileName = Path.Combine(Path.GetTempPath(), "LtvGorizontLogs.zip");

				if (File.Exists(fileName))
					File.Delete(fileName);

				try
				{
					using (var zipFile = new ZipFile())
					{
						// отдаем архив с минимальным сжатием
						zipFile.CompressionLevel = CompressionLevel.BestSpeed;
						zipFile.AddDirectory(LogDirectoryProvider.GetLogsDirectory());
						zipFile.Save(fileName);
						lock (_lockObj)
						{
							_workStatus = GetLogsRequest.Status.ReadyToSend;
						}
						// Returning here skips the Error assignment at the end of the method.
						return;
					}
				}
				catch (Exception zEx)
				{
					Logger.LogException(zEx, "nvr38dssd84845");
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, "nvr3884845");
			}
			lock (_lockObj)
			{
				_workStatus = GetLogsRequest.Status.Error;
			}
		}

		/// <summary>
		/// Создать поток, готовящий ответ.
		/// </summary>
		private void StartThread()
		{
			try
			{
				lock (_lockObj)
				{
					_workThread = ThreadUtils.CreateThread(DoWork, "Logs Sending Thread");
					_workThread.Start();
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, "");
			}
		}

		/// <summary>
		/// Оборвать поток, готовящий ответ.
		/// </summary>
		private void StopThread()
		{
			try
			{
				Thread thread;
				lock (_lockObj)
				{
					// The field is swapped out under the lock and the thread is aborted outside
					// it, so a second call finds null and does nothing.
					thread = _workThread;
					_workThread = null;
				}
				thread?.Abort();
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, "");
			}
		}

		~GetLogsRequestProcessor()
		{
			StopThread();
		}

		protected override void _Initialize(GetLogsRequest request)
		{
			StartThread();
		}

		protected override void _PrepareDataForSending(GetLogsRequest request)
		{
			//ничего не делаем: отправка пакета идет в <see cref="_WorkDone"/>
		}

		protected override bool _WorkDone
		{
			get
			{
				// Once an error has been seen or the last packet has been queued, nothing more is
				// produced, and the result depends only on the queue draining.
				if (!_errorOccured && !_lastSent)
				{
					GetLogsRequest.Status status;
					lock (_lockObj)
						status = _workStatus;

					// The Error status is still queued once below, so the client receives it
					// before production stops.
					if (status == GetLogsRequest.Status.Error)
						_errorOccured = true;

					if (status != GetLogsRequest.Status.ReadyToSend)
					{
						//послать статус и подождать
						Thread.Sleep(100);
						_queue.Enqueue(status);
						return _queue.Count <= 0;
					}

					if (_fs == null)
						_fs = new FileStream(Path.Combine(Path.GetTempPath(), "LtvGorizontLogs.zip"), FileMode.Open, FileAccess.Read);

					int chunkSize = 262144;
					// The position before the read becomes the packet offset. A 600,000-byte
					// archive gives packets at 0, 262144 and 524288; the last carries 75,712 bytes
					// and is flagged last because Position then equals Length.
					long offset = _fs.Position;
					var chunk = new byte[chunkSize];
					int read = _fs.Read(chunk, 0, chunkSize);
					byte[] buffer = null;
					if (read > 0)
					{
						buffer = new byte[read];
						Buffer.BlockCopy(chunk, 0, buffer, 0, read);
					}
					else
						_lastSent = true;

					if (_fs.Position == _fs.Length)
						_lastSent = true;
					_queue.Enqueue(new GetLogsRequest.Packet(offset, _lastSent, buffer));
				}
				return _queue.Count <= 0;
			}
		}

		protected override void _Release()
		{
			_queue = null;
			_fs?.Dispose();
			_fs = null;
			StopThread();
		}

		protected override Exception _ValidateRequestSafe(GetLogsRequest request)
		{
			if (!LtvGorizontEditionCapabilities.IsSupportGetLogs(LtvGorizontEditionCapabilities.GetCurrentServerEdition()))
				return new Exception("Получение логов не поддерживается.");

			// Either configure rights or super-user authentication grants access; otherwise the
			// anti-flood check runs before the denial is returned.
			if (_authorizator.CanConfigure(AuthInfo) ||
				_authorizator.AuthenticateSuperUser(AuthInfo))
			{
				return null;
			}
			CheckAntiFloodWhenIncorrectLoginOrPassword();
			return new ServerAccessDeniedException(GetType().Name);
		}
	}
}
