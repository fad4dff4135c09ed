/*
 * Client for the activation server's REST API: a reachability ping, soft-key activation, and
 * download of license data for soft and USB keys. Every method builds a fresh RestClient from the
 * base address, credentials and timeout fixed at construction. Any response ErrorCode other than 0
 * is treated as failure. Activation and download failures are logged and thrown as
 * GardalorException, while the ping just returns false. Activation yields a SoftKeyInfo whose
 * KeyId is what GetSoftKeyLicenseBytes later queries.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using Gardalor;
using Gardalor.Util;
using ActivationServer.Domain.Xml.Entities;
using ActivationServer.Domain.Xml.Entities.Requests.Input;

namespace Configurator.LicenseInstall
{
    /// <summary>
    /// Предоставляет возможность обращаться к разным методам сервера активации
    /// </summary>
    internal class ActivationServiceProvider : IActivationServiceProvider
    {
        #region Fields

        /// <summary>
        /// Request paths such as /api/ping or /api/GetLic are appended to this base address on each
        /// call.
        /// </summary>
        private readonly string _activationServiceUrl;
        /// <summary>
        /// Passed unchanged to every RestClient this instance creates, so it bounds each request
        /// separately.
        /// </summary>
        private readonly int _timeoutMs;
        // Реквизиты авторизации
        private readonly NetworkCredential _networkCredential;

        #endregion

        #region Costructors

        /// <summary>
        /// timeoutMs is stored as given; the address and credentials chosen here are shared by
        /// every later call on this instance.
        /// </summary>
        public ActivationServiceProvider(int timeoutMs)
        {
            // ACTIVATION_SERVICE_URL points the wizard at another activation server (e.g. the refusing
            // stand-in of stubs/ActivationServer on this machine).
            _activationServiceUrl = Environment.GetEnvironmentVariable("ACTIVATION_SERVICE_URL") ?? @"https://lic.activation.example";
            _networkCredential = new NetworkCredential("ActivationClient", "<ACTIVATION_SERVICE_PASSWORD>");
            _timeoutMs = timeoutMs;
        }

        #endregion

        #region IActivationServiceProvider

        public bool PingActivationService()
        {
            LicenseInstallLogger.LogInfo("Начало проверки доступности сервера активации");
            var restClient = new RestClient(_activationServiceUrl, _networkCredential, _timeoutMs);
            var result = restClient.SendGetQuery<ServerResponse>("/api/ping");
            // Only ErrorCode 0 counts as reachable; any other code returns false instead of
            // throwing.
            var isActivationServerAvailable = result.ErrorCode == 0;
            LicenseInstallLogger.LogInfo(string.Format("Сервера активации доступен: {0}", isActivationServerAvailable));
            return isActivationServerAvailable;
        }

        public SoftKeyInfo ActivateSoftKey(Guid activationCode, byte[] softKeyC2VBytes)
        {
            // softKeyC2VBytes must not be null, because its Length is read for this log line
            // before anything is sent.
            LicenseInstallLogger.LogInfo(string.Format("Начало активации софт-ключа на сервере активации. " +
                                                       "Код активации: {0}, Байт файла запроса: {1}", activationCode, softKeyC2VBytes.Length));
            // The C2V request bytes travel as a Base64 string inside the POST body, together with
            // the activation code.
            var c2V = Convert.ToBase64String(softKeyC2VBytes);
            var restClient = new RestClient(_activationServiceUrl, _networkCredential, _timeoutMs);
            var request = new ActivateSoftKeyRequest { Name = "ActivateSoftKey", ActivationCode = activationCode, C2V = c2V };
            var result = restClient.SendPostQuery<ActivateSoftKeyRequest, SpecialServerResponse<LicenceIdWithKeyId>>("/api/ActivateSoftKey", request);
            if (result.ErrorCode != 0)
            {
                var errorMessage = string.Format("Fail activate soft-key. ErrorCode = {0}, message = {1}", result.ErrorCode, result.Message);
                LicenseInstallLogger.LogInfo(errorMessage);
                throw new GardalorException(errorMessage);
            }
            // The key id comes back as text and is parsed as a decimal ulong. A non-numeric or
            // out-of-range value throws FormatException or OverflowException even though the
            // server reported success.
            var keyId = ulong.Parse(result.SpecialInfo.KeyId);
            LicenseInstallLogger.LogInfo("Активация прошла успешно. KeyId = " + result.SpecialInfo.KeyId);
            return new SoftKeyInfo(keyId);
        }

        public byte[] GetSoftKeyLicenseBytes(SoftKeyInfo softKeyInfo)
        {
            LicenseInstallLogger.LogInfo("Начинаем получение лицензии софт-ключа с сервера активации. KeyId: " + softKeyInfo.KeyId);
            var keyId = softKeyInfo.KeyId;
            var restClient = new RestClient(_activationServiceUrl, _networkCredential, _timeoutMs);
            // Soft keys are looked up by the decimal form of KeyId, e.g. 255 is sent as KeyId=255;
            // the USB path below sends hex instead.
            var responseOfGetHistory = restClient.SendGetQuery<SpecialServerResponse<KeyHistory>>("/api/GetKeyHistory?KeyId=" + keyId);
            if (responseOfGetHistory.ErrorCode != 0)
            {
                var errorMessage = string.Format("Fail try getting soft-key history. ErrorCode = {0}, message ={1}", 
                    responseOfGetHistory.ErrorCode, responseOfGetHistory.Message);
                LicenseInstallLogger.LogInfo(errorMessage);
                throw new GardalorException(errorMessage);
            }
            LicenseInstallLogger.LogInfo("История софт-ключа получена, обновлений: " + responseOfGetHistory.SpecialInfo.History.Length);
            // При получении нескольких обновлений, использую старый механизм передачи нескольких лицензий через запись в zip-пакет.
            // При получении одного обновления, новый механизм, без использования zip-пакета.
            var updates = new System.Collections.Generic.List<ZipHelper.ZipItem>();
            // Every history entry is downloaded in order through the same RestClient. A failure on
            // any entry throws and discards the updates already fetched.
            foreach (var ev in responseOfGetHistory.SpecialInfo.History)
            {
                var licId = ev.LicId;
                LicenseInstallLogger.LogInfo("Начинаем скачивать обновление");
                var responseOfGetLic = restClient.SendGetQuery<SpecialServerResponse<Licence>>("/api/GetLic?LicId=" + licId.ToString("D"));
                if (responseOfGetLic.ErrorCode != 0)
                {
                    var errorMessage = string.Format("Fail try getting soft-key updates. ErrorCode = {0}, message = {1}",
                        responseOfGetLic.ErrorCode, responseOfGetLic.Message);
                    LicenseInstallLogger.LogInfo(errorMessage);
                    throw new GardalorException(errorMessage);
                }
                var licenseBytes = Convert.FromBase64String(responseOfGetLic.SpecialInfo.Body);
                LicenseInstallLogger.LogInfo("Скачали обновление. Байт: " + licenseBytes.Length);
                // Items are named by their position, so three updates become items "0", "1" and
                // "2" in history order.
                var zipItem = new ZipHelper.ZipItem(licenseBytes, updates.Count.ToString(CultureInfo.InvariantCulture));
                updates.Add(zipItem);
            }

            // Для обеспечения обратной совместимости, если обновление только одно - то используем новый механизм (т.е. обновление само представленно в виде массива байт, без использования zip-пакета). 
            if (updates.Count == 1)
            {
                return updates[0].Data;
            }
            // An empty history adds nothing in the loop, so the empty list is what reaches
            // ZipHelper.Zip.
            LicenseInstallLogger.LogInfo("Начинаем упаковку обновлений в ZIP-обновление.");
            return ZipHelper.Zip(updates);
        }

        public byte[] GetUsbKeyLicenseBytes(UsbKeyInfo usbKeyInfo)
        {
            // Unlike the soft-key path, only the newest license is fetched, and it is returned as
            // raw bytes, never zipped.
            LicenseInstallLogger.LogInfo("Начинаем получение лицензии USB-ключа с сервера активации. KeyId(hex): " + usbKeyInfo.KeyId.ToString("X"));
            var keyId = usbKeyInfo.KeyId;
            var restClient = new RestClient(_activationServiceUrl, _networkCredential, _timeoutMs);
            // USB keys are looked up by KeyId in uppercase hex without prefix, e.g. 255 becomes
            // KeyId=FF.
            var responseOfGetKeyHistory = restClient.SendGetQuery<SpecialServerResponse<KeyHistory>>("/api/GetKeyHistory?KeyId=" + keyId.ToString("X"));
            if (responseOfGetKeyHistory.ErrorCode != 0)
            {
                var errorMessage = string.Format("Error try get history of usb-key. ErrorCode = {0}, message = {1}", 
                    responseOfGetKeyHistory.ErrorCode, responseOfGetKeyHistory.Message);
                LicenseInstallLogger.LogInfo(errorMessage);
                throw new GardalorException(errorMessage);
            }
            // An empty history is an error here, since there is no last entry to download.
            if (responseOfGetKeyHistory.SpecialInfo.History.Length == 0)
            {
                const string errorMessage = "Usb-key history doesn't contains license updates.";
                LicenseInstallLogger.LogInfo(errorMessage);
                throw new GardalorException(errorMessage);
            }
            LicenseInstallLogger.LogInfo("История USB-ключа получена, обновлений: " + responseOfGetKeyHistory.SpecialInfo.History.Length);
            // Last() takes the final entry in the order the server returned it; all earlier
            // updates are ignored.
            var lastLicenceId = responseOfGetKeyHistory.SpecialInfo.History.Last().LicId;
            var responseOfGetLic = restClient.SendGetQuery<SpecialServerResponse<Licence>>("/api/GetLic?LicId=" + lastLicenceId.ToString("D"));
            if (responseOfGetLic.ErrorCode != 0)
            {
                var errorMessage = string.Format("Fail try getting usb-key updates. ErrorCode = {0}, message = {1}", 
                    responseOfGetLic.ErrorCode, responseOfGetLic.Message);
                LicenseInstallLogger.LogInfo(errorMessage);
                throw new GardalorException(errorMessage);
            }
            // The license body arrives Base64-encoded and is decoded into the bytes returned to
            // the caller.
            var licenseBytes = Convert.FromBase64String(responseOfGetLic.SpecialInfo.Body);
            LicenseInstallLogger.LogInfo("Скачали последнее обновление. Байт: " + licenseBytes.Length);
            return licenseBytes;
        }

        #endregion
    }
}
