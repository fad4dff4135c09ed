/*
 * Describes one external network port: its key, default number, localization keys for its name and
 * comment, whether it is local or remote, and its protocol. All values are set once in the
 * constructor.
 */
using System.Net.Sockets;

namespace Gardalor.RealTimeFrameProviding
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
        /// Omitted arguments give no comment key, a remote port and TCP.
        /// </summary>
        public ExternalNetworkPortDescriptor(int portKey, int defaultValue, string localizedNameKey, string localizedCommentKey = null,
                                             NetworkPortType portType = NetworkPortType.Remote,
                                             ProtocolType protocolType = ProtocolType.Tcp)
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
