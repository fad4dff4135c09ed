/*
 * An immutable description of an external network port. It holds an integer key, a default port
 * number, localization keys for the port's name and comment, a port type and a protocol.
 */
using System.Net.Sockets;

namespace Gardalor.IpDevices.NetworkPorts
{
    public class ExternalNetworkPortDescriptor
    {
        public ProtocolType ProtocolType { get; private set; }

        public NetworkPortType PortType { get; private set; }

        public int DefaultValue { get; private set; }

        public int PortKey { get; private set; }

        public string NameLocalizationKey { get; private set; }

        public string CommentLocalizationKey { get; private set; }

        /// <summary>
        /// Only the key, default and name key are required. The comment key defaults to null, the
        /// port type to Remote and the protocol to TCP.
        /// </summary>
        public ExternalNetworkPortDescriptor(int portKey, int defaultValue, string localizedNameKey, string localizedCommentKey = null,
            NetworkPortType portType = NetworkPortType.Remote, ProtocolType protocolType = ProtocolType.Tcp)
        {
            PortKey = portKey;
            DefaultValue = defaultValue;
            NameLocalizationKey = localizedNameKey;
            CommentLocalizationKey = localizedCommentKey;
            PortType = portType;
            ProtocolType = protocolType;
        }
    }
}
