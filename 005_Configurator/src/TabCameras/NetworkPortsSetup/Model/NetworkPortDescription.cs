/*
 * Holds one camera network port: its protocol, local or remote type, key, current and default
 * values, and translated texts. It is filled from an external descriptor, optionally together with
 * saved port info. Two descriptions compare equal by key and default value, not by the current
 * value.
 */
using System;
using System.Net.Sockets;
using Gardalor.IpDevices.NetworkPorts;
using Gardalor.RealTimeFrameProviding;
using Localization;

namespace Configurator.TabCameras.NetworkPortsSetup.Model
{
    /// <summary>
    /// Описание порта сетевых настроек видеокамеры, которое должен предоставить внешний источник
    /// (например физический девайс, или плагин, или само приложение Гориzонт-ПТЗК)
    /// </summary>
    internal class NetworkPortDescription
    {
        public NetworkPortType PortType { get; set; }
        public ProtocolType ProtocolType { get; set; }
        public int PortKey { get; set; }
        public int PortValue { get; set; }
        public int PortDefaultValue { get; set; }
        public string LocalizedPortName { get; set; }
        public string LocalizedComment { get; set; }
        public bool IsExternallyDefined { get; set; }
        public NetworkPortDescription()
        {
        }

        /// <summary>
        /// Used when saved info exists for the key: the saved PortValue and IsExternallyDefined
        /// flag replace the 0 and false left by the descriptor-only path.
        /// </summary>
        public NetworkPortDescription(ExternalNetworkPortDescriptor portDescriptor, ExternalNetworkPortInfo externalNetworkPortInfo)
        {
            Initialize(portDescriptor);
            PortValue = externalNetworkPortInfo.PortValue;
            IsExternallyDefined = externalNetworkPortInfo.IsExternallyDefined;
        }

        /// <summary>
        /// Here PortValue stays 0 and IsExternallyDefined stays false; the default is kept only in
        /// PortDefaultValue.
        /// </summary>
        public NetworkPortDescription(ExternalNetworkPortDescriptor portDescriptor)
        {
            Initialize(portDescriptor);
        }

        private void Initialize(ExternalNetworkPortDescriptor portDescriptor)
        {
            PortType = portDescriptor.PortType;
            ProtocolType = portDescriptor.ProtocolType;
            PortKey = portDescriptor.PortKey;
            PortDefaultValue = portDescriptor.DefaultValue;

            // Both names are looked up under the Plugins.Cameras.NetworkPorts prefix. An empty
            // comment key gives an empty comment without any lookup.
            LocalizedPortName = LocalizationManager.Instance.Translate($"Plugins.Cameras.NetworkPorts.{portDescriptor.NameLocalizationKey}");

            if (string.IsNullOrEmpty(portDescriptor.CommentLocalizationKey))
            {
                LocalizedComment = string.Empty;
                return;
            }

            LocalizedComment = LocalizationManager.Instance.Translate($"Plugins.Cameras.NetworkPorts.{portDescriptor.CommentLocalizationKey}");
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            var networkPortDescription = obj as NetworkPortDescription;
            if (networkPortDescription == null)
                return false;

            return Equals(networkPortDescription);
        }

        protected bool Equals(NetworkPortDescription other)
        {
            // PortValue is left out, so a description edited by the user still matches its
            // unedited original.
            return PortKey == other.PortKey && PortDefaultValue == other.PortDefaultValue;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiplication wrap on overflow. For example, key 2 and
                // default 554 give (2 * 397) ^ 554 = 794 ^ 554 = 304.
                return (PortKey * 397) ^ PortDefaultValue;
            }
        }
    }
}
