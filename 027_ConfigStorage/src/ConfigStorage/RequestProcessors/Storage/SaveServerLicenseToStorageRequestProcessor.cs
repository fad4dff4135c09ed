/*
 * Stores a server's license in the configuration storage under the request's server id once the
 * caller's credentials pass AuthInfoChecker. _ValidateRequestSafe does both the check and the
 * write, and reports any failure by returning a ConfigStorageException; null means the license was
 * saved.
 */
using System;
using Gardalor;
using Gardalor.ConfigProviding;
using ClientLib.ClientServer;
using ConfigStorage.Requests;
using Gardalor.ClientServer;

namespace ConfigStorage.RequestProcessors.Storage
{
	[RequestProcessorRegInfo(NeedSameVersion = true, NeedAuth = false, NeedConfig = false, NeedLicense = false, CanExecuteWhenIncorrectState = false)]
	internal class SaveServerLicenseToStorageRequestProcessor : RequestProcessor<SaveServerLicenseToStorageRequest>
	{
		private readonly AuthInfoChecker _authInfoChecker;
		private readonly IConfigWriter _configStorageWriter;
		public SaveServerLicenseToStorageRequestProcessor(ClientInfoSettings configStorageService)
		{
			_authInfoChecker = configStorageService.AuthInfoChecker;
			_configStorageWriter = configStorageService.ConfigStorageWriter;
		}

		protected override void ProcessRequestInternal(SaveServerLicenseToStorageRequest request)
		{	// Этот метод в нашем случае никогда не будет вызван из-за реализации этого интерфейса
			// код в _ValidateRequestSafe, т.к. этот класс наследован от RequestProcessor.
		}

		/// <summary>
		/// Проверка авторизационной информации и выполнение запроса.
		/// </summary>
		/// <param name="request">Входящий запрос.</param>
		/// <returns>Положительный результат проверки правильности авторизации и выполнения запроса.</returns>
		protected override Exception _ValidateRequestSafe(SaveServerLicenseToStorageRequest request)
		{
			try
			{
				// A wrong login counts toward anti-flood and stops the request before anything is
				// written.
				if (!_authInfoChecker.CheckAuthInfo(request.AuthInfo, $"{ToString()}  {request.ServerUrl}"))
				{
					CheckAntiFloodWhenIncorrectLoginOrPassword();
					throw new ConfigStorageAuthException($"{this}: Неправильная авторизация на хранилище.");
				}
				_configStorageWriter.SaveServerLicense(request.License, request.ServerId);
			}
			catch (Exception ex)
			{
				// The original error, whether from auth or from the write, is kept as the inner
				// exception.
				return new ConfigStorageException($"{this}: ошибка при обработке запроса на сервере.", ex);
			}
			return null;
		}
	}
}
