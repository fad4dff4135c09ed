/*
 * Pairs a channel description with a host security-object description and exposes both read-only
 * through IChannelSettings; the two values are set once by the constructor and never reassigned.
 */
using Gardalor;
using Gardalor.Analysis;

namespace Configurator
{
    public class HostChannelInfo : IChannelSettings
    {
        private IChannelDescription _channelSettings;
        private ISecObjectDescription _hostSettings;

        public IChannelDescription ChannelSettings
        {
            get
            {
                return _channelSettings;
            }
        }
        public ISecObjectDescription HostSettings
        {
            get
            {
                return _hostSettings;
            }
        }

        /// <summary>
        /// Both arguments are stored as given, with no null check, so either property may return
        /// null.
        /// </summary>
        public HostChannelInfo(IChannelDescription chSettings, ISecObjectDescription hSettings)
        {
            _channelSettings = chSettings;
            _hostSettings = hSettings;
        }
    }
}
