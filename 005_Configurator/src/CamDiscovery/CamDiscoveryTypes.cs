using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;

namespace Configurator.CamDiscovery
{
    /// <summary>Adds the cameras that discovery found as channels (ChannelsConfigEditor.AddChannelsFromDiscovery).</summary>
    public delegate void CreateChannelsDelegate(IEnumerable<SecChannel> channels);

    /// <summary>How the change of a camera's address ended (DevicesIpChangerModel).</summary>
    internal enum IpChangeStatus
    {
        Done,
        AuthorizationError,
        UnknownError,
    }

    /// <summary>The device types that the loaded device plug-ins register (PluginManager), by brand and model.</summary>
    internal class ClientManager
    {
        private static readonly ClientManager Instance = new ClientManager();

        public static ClientManager GetInstance()
        {
            return Instance;
        }

        public Dictionary<Guid, Gardalor.IpDevices.Registration.DevType_RegInfo> SupportedDevices
        {
            get { return PluginManager.GetInstance().DeviceTypes; }
        }

        /// <summary>The ids of each brand's device types.</summary>
        public Dictionary<string, List<Guid>> DevicesByBrand
        {
            get
            {
                return SupportedDevices.GroupBy(pair => pair.Value.DevTypeBrandName ?? string.Empty)
                    .ToDictionary(group => group.Key, group => group.Select(pair => pair.Key).ToList());
            }
        }

        /// <summary>The model name of each device type.</summary>
        public Dictionary<Guid, string> ProductNames
        {
            get { return SupportedDevices.ToDictionary(pair => pair.Key, pair => pair.Value.DevTypeModelName); }
        }
    }

    internal static class ExceptionExtensions
    {
        /// <summary>Logs an error of the discovery (it runs off the screen's thread, so it is not shown).</summary>
        public static void ShowErrorMessage(this Exception exception, string message)
        {
            Logger.LogException(exception, message);
        }

        public static void ExceptionHandle(this Exception exception, string message = "")
        {
            Logger.LogException(exception, message);
        }
    }
}
