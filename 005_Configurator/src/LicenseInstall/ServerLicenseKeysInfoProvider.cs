/*
 * Handles licence work against a server at a fixed address. It checks online activation support,
 * lists licence keys, fetches C2V request data, and installs soft-key and USB-key licences. Each
 * method builds a request for the endpoint made from the stored address and port, sets the stored
 * timeout, runs the request synchronously and logs before and after. Failures reach the caller as
 * exceptions: either thrown here for an unexpected reply type, or rethrown from the exception the
 * executor returns. The installer view models in this document call it from background tasks.
 */
namespace Configurator.LicenseInstall
{
    using System.Collections.Generic;
    using Gardalor;
    using Gardalor.ClientServer;
    using Gardalor.ClientServer.LicenseInstall;

    internal class ServerLicenseKeysInfoProvider : IServerLicenseKeysInfoProvider
    {
        private readonly string _ip;
        private readonly int _port;
        private readonly AuthInfo _authInfo;
        /// <summary>
        /// Set as TimeoutMs on every request; the default is 15000 ms, that is 15 seconds.
        /// </summary>
        private readonly int _timeoutMs;

        /// <summary>
        /// No argument is checked here. A bad address or port only shows up when a method builds
        /// its endpoint.
        /// </summary>
        public ServerLicenseKeysInfoProvider(string ip, int port, AuthInfo authInfo, int timeoutMs = 15000)
        {
            _ip = ip;
            _port = port;
            _authInfo = authInfo;
            _timeoutMs = timeoutMs;
        }

        public bool IsOnlineLicenseActivationSupported()
        {
            LicenseInstallLogger.LogInfo("Начинаем проверку доступности онлайн активации на Ортекс Сервере");

            var request = new ServerInfoRequest(EndpointFactory.MakeEndpoint(_ip, _port))
            {
                TimeoutMs = _timeoutMs
            };

            // Any reply that is not a ServerInfoEx, including null, counts as a failure and
            // becomes an GardalorException. It is never treated as "not supported".
            var serverInfo = RequestExecutor.ExecuteSync(request) as ServerInfoEx;
            if (serverInfo == null)
            {
                throw new GardalorException("Ошибка при получении информации о MelneDor Сервере.");
            }

            LicenseInstallLogger.LogInfo("Доступность онлайн активации: " + serverInfo.IsOnlineLicenseActivationSupported);
            return serverInfo.IsOnlineLicenseActivationSupported;
        }

        public List<LicenseKeyInfo> GetAvailableLicenseKeysInfo()
        {
            LicenseInstallLogger.LogInfo("Начинаем получение списка доступных ключей с Ортекс Сервера");

            // Unlike the server-info and C2V requests, this request carries the auth info.
            var request = new AvailableLicenseKeysRequest(EndpointFactory.MakeEndpoint(_ip, _port), _authInfo)
            {
                TimeoutMs = _timeoutMs
            };

            // A reply that is not a List<LicenseKeyInfo> becomes an exception. An empty list is
            // returned as it is, after logging a count of 0.
            var availableKeys = RequestExecutor.ExecuteSync(request) as List<LicenseKeyInfo>;
            if (availableKeys == null)
            {
                throw new GardalorException("Ошибка при получении списка доступных ключей");
            }

            LicenseInstallLogger.LogInfo("Список получен. Кол-во: " + availableKeys.Count);

            // Each key's type, id, activation flag and update counter goes to the log, one line
            // per key.
            foreach (var availableKey in availableKeys)
            {
                LicenseInstallLogger.LogInfo(string.Format("Key type: {0}, id: {1}, isActivated: {2}, softUpdCnt: {3}",
                    availableKey.LicenseKeyType, availableKey.Id, availableKey.IsActivated, availableKey.SoftKeyUpdateCounter));
            }

            return availableKeys;
        }

        public byte[] GetSoftKeyC2VBytes()
        {
            LicenseInstallLogger.LogInfo("Начинаем получение C2V (файл запроса лицензии) с Ортекс Сервера");

            var request = new C2VRequest(EndpointFactory.MakeEndpoint(_ip, _port))
            {
                TimeoutMs = _timeoutMs
            };
            // The reply is cast to string, so a reply of any other type reaches the converter as
            // null. What happens then is up to ValidateAndConvertC2V.
            var c2VString = RequestExecutor.ExecuteSync(request) as string;
            var c2VBytes = C2VConverter.ValidateAndConvertC2V(c2VString);

            LicenseInstallLogger.LogInfo("Успешно получили C2V, Байт: " + c2VBytes.Length);
            return c2VBytes;
        }
        
        public void InstallSoftKeyLicense(byte[] softKeyLicenseBytes)
        {
            // Reading Length makes a null argument throw NullReferenceException before any request
            // is sent.
            LicenseInstallLogger.LogInfo("Начинаем установку лицензии для софт-ключа на Ортекс Сервер, Байт: " + softKeyLicenseBytes.Length);

            var request = new InstallSoftKeyRequest(EndpointFactory.MakeEndpoint(_ip, _port), _authInfo, softKeyLicenseBytes)
            {
                TimeoutMs = _timeoutMs
            };
            // ExecuteNoResult returns a failure instead of throwing it. Rethrowing it here means
            // the success log below is reached only when no exception came back.
            var exception = RequestExecutor.ExecuteNoResult(request);
            if (exception != null)
            {
                throw exception;
            }

            LicenseInstallLogger.LogInfo("Успешно установили лицензию на Ортекс Сервер");
        }

        public void InstallUsbKeyLicence(byte[] usbKeyLicenseBytes)
        {
            LicenseInstallLogger.LogInfo("Начинаем установку лицензии для USB-ключа на Ортекс Сервер, Байт: " + usbKeyLicenseBytes.Length);

            // USB-key licences go through a general command request with the UpdateLicense
            // command, not a dedicated install request like the soft key.
            var request = new NvrCommandsRequest(EndpointFactory.MakeEndpoint(_ip, _port), _authInfo, NvrCommandsRequest.CommandType.UpdateLicense, usbKeyLicenseBytes)
            {
                TimeoutMs = _timeoutMs
            };

            var exception = RequestExecutor.ExecuteNoResult(request);
            if (exception != null)
            {
                throw exception;
            }

            LicenseInstallLogger.LogInfo("Успешно установили лицензию на Ортекс Сервер");
        }
    }
}
