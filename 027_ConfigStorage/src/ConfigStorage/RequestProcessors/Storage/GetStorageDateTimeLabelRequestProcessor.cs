/*
 * Streams the last-modified label of the configuration storage back to an authenticated caller.
 * _ValidateRequestSafe checks the credentials and reads the label into _dateTimeLabel.
 * _PrepareDataForSending then puts it into the queue, which the constructor exposes to the base
 * class as queueReader, and sets _workDone. _Release drops the queue, and failures come back as a
 * returned ConfigStorageException, with null meaning success.
 */
using System;
using Gardalor;
using Gardalor.ConfigProviding;
using Gardalor.ClientServer;
using ConfigStorage.Common;
using ConfigStorage.Requests;
using ClientLib.ClientServer;

namespace ConfigStorage.RequestProcessors.Storage
{
	[RequestProcessorRegInfo(NeedSameVersion = true, NeedAuth = false, NeedConfig = false, NeedLicense = false, CanExecuteWhenIncorrectState = false)]
	internal class GetStorageDateTimeLabelRequestProcessor : StreamedRequestProcessor<GetStorageDateTimeLabelRequest, DateTimeLabel>
	{
		private readonly AuthInfoChecker _authInfoChecker;
		private readonly IConfigSource _configStorageReader;

		private DataQueue<DateTimeLabel> _queue = new DataQueue<DateTimeLabel>(1, false, false);
		private bool _workDone;
		private DateTimeLabel _dateTimeLabel;

		public GetStorageDateTimeLabelRequestProcessor(ClientInfoSettings configStorageService)
		{
			_authInfoChecker = configStorageService.AuthInfoChecker;
			_configStorageReader = configStorageService.ConfigStorageReader;

			// The base class reads outgoing data from queueReader, so it must point at _queue
			// before streaming starts.
			queueReader = _queue;
		}

		protected override void _Initialize(GetStorageDateTimeLabelRequest request)
		{
		}

		protected override void _PrepareDataForSending(GetStorageDateTimeLabelRequest request)
		{
			// Enqueues whatever _ValidateRequestSafe stored, so the label must be read before this
			// runs.
			_queue.Enqueue(_dateTimeLabel);
			_workDone = true;
		}

		/// <summary>
		/// Becomes true once the single label is queued, reporting that nothing more will be added.
		/// </summary>
		protected override bool _WorkDone => _workDone;

		protected override void _Release()
		{
			_queue = null;
		}

		/// <summary>
		/// Проверка авторизационной информации и выполнение запроса.
		/// </summary>
		/// <param name="request">Входящий запрос.</param>
		/// <returns>Положительный результат проверки правильности авторизации и выполнения запроса.</returns>
		protected override Exception _ValidateRequestSafe(GetStorageDateTimeLabelRequest request)
		{
			try
			{
				if (!_authInfoChecker.CheckAuthInfo(request.AuthInfo, $"{ToString()}  {request.ServerUrl}"))
				{
					CheckAntiFloodWhenIncorrectLoginOrPassword();
					throw new ConfigStorageAuthException($"{this}: Неправильная авторизация на хранилище.");
				}
				_dateTimeLabel = _configStorageReader.GetLastModifiedLabel();
			}
			catch (Exception ex)
			{
				return new ConfigStorageException($"{this}: ошибка при обработке запроса на сервере.", ex);
			}
			return null;
		}
	}
}
