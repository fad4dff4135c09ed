/*
 * Changes network settings on one or more cameras through the plugin registered for each device
 * type, and returns a status for each camera. SetIpAdresses is the entry point. It handles a
 * single camera on the calling thread and several cameras in parallel, collecting each camera's
 * result from ChangeOnesAddress into one dictionary. ChangeOnesAddress builds connection
 * parameters and the requested settings from the camera's view model, then calls the plugin. It
 * waits five seconds after a successful call and turns failures into status values rather than
 * letting exceptions escape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.IpDevices.Exceptions;
using Gardalor.IpDevices.IP;
using Gardalor.RealTimeFrameProviding;
using Configurator.CamDiscovery.ViewModels;

namespace Configurator.CamDiscovery.Models
{
    internal class DevicesIpChangerModel
    {
        private readonly IMcLogger _logger;

        public DevicesIpChangerModel()
        {
            _logger = Logger.CreateLogger("IpChangerLog");
        }

        /// <summary>
        /// Смена IP-адреса одной камеры
        /// </summary>
        /// <param name="device">Камера</param>
        /// <returns>Статус смены IP-адреса</returns>
        private IpChangeStatus ChangeOnesAddress(DeviceIpViewModel device)
        {
            // The camera is reached at its current address with the login and password stored in
            // its device info, because the new settings are not in effect until this call
            // succeeds.
            var connectionParameters = new ConnectionParameters(
                Guid.NewGuid(),
                device.CurrentAddress,
                0,
                device.DeviceId,
                false,
                true,
                false,
                false,
                device.DevInfo.Login,
                device.DevInfo.Password);

            // An empty gateway or mask string is turned into null, so the request carries no value
            // for that field instead of an empty one.
            var req = new IpChangeRequiredInfo
            {
                EnableDHCP = device.IsDHCPMode,
                NewAddress = device.NewAddress,
                GatewayAddress = device.NewGateway != "" ? device.NewGateway : null,
                SubNetMask = device.NewMask != "" ? device.NewMask : null,
                LinkLocalAddress = device.LinkLocalAddress
            };
            var deviceDescription = $"адрес - {connectionParameters.Address}," 
                + $" новый адрес - {device.NewAddress}, модель - {device.Vendor} {device.Model}";
            try
            {
                _logger.LogInfo($"Попытка изменить адрес на камере, {deviceDescription}");
                // The plugin is looked up by the camera's DeviceId; if the lookup or the plugin
                // call throws, the general catch below reports UnknownError.
                PluginManager.GetInstance().DeviceTypes[device.DeviceId].ChangeIpAddress(connectionParameters, req);
                // After a successful call this thread blocks for five seconds before Done is
                // returned; in the parallel path each camera's wait occupies its own worker.
                Thread.Sleep(5000);
                return IpChangeStatus.Done;
            }
            catch (UnauthorizedException exc)
            {
                // Wrong credentials are reported separately as AuthorizationError, while any other
                // failure becomes UnknownError, so each camera gets a status instead of an
                // exception.
                _logger.LogException(exc, $"Неверные логин и пароль при попытке изменить IP-адрес камеры, {deviceDescription}");
                return IpChangeStatus.AuthorizationError;
            }
            catch (Exception exc)
            {
                _logger.LogException(exc, $"Неизвестная ошибка при попытке изменить IP-адрес камеры, {deviceDescription}");
                return IpChangeStatus.UnknownError;
            }
        }

        /// <summary>
        /// Смена IP-адресов для нескольких камер
        /// </summary>
        /// <param name="devices">Камеры для смены IP-адреса</param>
        /// <returns>Словарь пар "камера" - "статус смены адреса"</returns>
        public Dictionary<DeviceIpViewModel, IpChangeStatus> SetIpAdresses(IEnumerable<DeviceIpViewModel> devices)
        {
            // The argument is reused when it is already an array; otherwise it is copied into one,
            // so the input is enumerated only once.
            var devicesArray = (devices as DeviceIpViewModel[]) ?? devices.ToArray();
            var statuses = new Dictionary<DeviceIpViewModel, IpChangeStatus>();
            // Exactly one camera is changed directly. Zero or several go through Parallel.ForEach,
            // so an empty input returns an empty dictionary.
            if (devicesArray.Length == 1)
            {
                var status = ChangeOnesAddress(devicesArray[0]);
                statuses.Add(devicesArray[0], status);
            }
            else
            {
                Parallel.ForEach(devicesArray, deviceInfo =>
                {
                    var status = ChangeOnesAddress(deviceInfo);
                    // Dictionary is not thread-safe, so adds from parallel workers are serialized
                    // by locking on it; the same view model passed twice would make Add throw.
                    lock (statuses)
                    {
                        statuses.Add(deviceInfo, status);
                    }
                });
            }
            return statuses;
        }
    }
}
